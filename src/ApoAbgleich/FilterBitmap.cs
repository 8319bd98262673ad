/*
 * Turns scanned form images into pure black-and-white masks and measures images by counting pixels
 * of given colours. Each substitution method locks the source as 32bpp ARGB, copies all of its
 * bytes into one managed buffer and unlocks the source. It then runs a private per-pixel
 * predicate, picked by an index or fixed by the method, and overwrites each pixel with white or
 * black while keeping its alpha. Finally it copies the buffer into a new bitmap that it returns.
 * The counting methods walk the same kind of buffer and return totals, and isBTMRezept also leaves
 * its total in a shared static field. The remaining helpers crop fixed regions, copy or grey-scale
 * images, encode them as TIFF or JPEG, and compare black-pixel counts with thresholds read from
 * ApoKonfig.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace De.BradeFen.CommonLib.Objects.ApoAbgleich
{
    /// <summary>
    /// All members are static, and the only state kept between calls is lastRedPixelCounter, so
    /// callers on several threads share that one value.
    /// </summary>
    public static class FilterBitmap
    {
        /// <summary>
        /// Holds the red-pixel total from the most recent isBTMRezept call and is overwritten by
        /// each call. It stays 0 until the first call, and no other method here reads or writes it.
        /// </summary>
        public static long lastRedPixelCounter = 0;

        /// <summary>
        /// Convenience overload that passes isPart as false and otherwise forwards every argument
        /// unchanged.
        /// </summary>
        public static Bitmap ColorSubstitutionM16Rezept(Bitmap sourceBitmap, byte grenzwertRot, byte spreizung, byte grauToleranz, int indexOfM16Algo)
        {
            return ColorSubstitutionM16Rezept(sourceBitmap, grenzwertRot, spreizung, grauToleranz, indexOfM16Algo, false);
        }

        /// <summary>
        /// Format32bppArgb is stored as blue, green, red, alpha in memory, so byte k is blue and
        /// byte k+2 is red. Each filter gets the channels in red, green, blue order.
        /// </summary>
        public static Bitmap ColorSubstitutionM16Rezept(Bitmap sourceBitmap, byte grenzwertRot, byte spreizung, byte grauToleranz, int indexOfM16Algo, bool isPart)
        {
            // The returned bitmap is always Format32bppArgb and the same size as the source,
            // whatever format the source had; the caller owns and disposes it.
            Bitmap result = new Bitmap(sourceBitmap.Width, sourceBitmap.Height, PixelFormat.Format32bppArgb);

            // Locking with Format32bppArgb makes GDI+ hand over the pixels in that layout even for
            // sources in other formats, so the loop can assume four bytes per pixel.
            BitmapData SourceData = sourceBitmap.LockBits(new Rectangle(0, 0, sourceBitmap.Width, sourceBitmap.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

            BitmapData resultData = result.LockBits(new Rectangle(0, 0, result.Width, result.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);

            // Both locks use the same width, height and pixel format, so the result's stride also
            // fits the source rows and one buffer length serves both the read and the later
            // write-back.
            byte[] pixelBuffer = new byte[resultData.Stride * resultData.Height];

            Marshal.Copy(SourceData.Scan0, pixelBuffer, 0, pixelBuffer.Length);

            // The source is unlocked right after the copy, before the loop runs, so it can be used
            // again while the buffer is processed; the result stays locked until its write-back.
            sourceBitmap.UnlockBits(SourceData);

            byte sourceBlue = 0;
            byte sourceGreen = 0;
            byte sourceRed = 0;

            byte alphaChanel = 0;

            


            long cntPixelWhite = 0;
            long cntPixelBlack = 0;

            // Steps four bytes per pixel. At 32 bits per pixel every row is already a multiple of
            // four bytes, so no padding bytes get visited.
            for (int k = 0; k < pixelBuffer.Length; k += 4)
            {
                alphaChanel = pixelBuffer[k + 3];
                sourceBlue = pixelBuffer[k];
                sourceGreen = pixelBuffer[k + 1];
                sourceRed = pixelBuffer[k + 2];

                bool isWhitePixel = false;
                // An index other than 0 or 1 matches no case, so isWhitePixel stays false and
                // every pixel of the output becomes black.
                switch(indexOfM16Algo)
                {
                    case 0:
                        isWhitePixel = isWhitePixelDefaultM16A1(grenzwertRot, sourceRed, sourceGreen, sourceBlue, spreizung, grauToleranz);
                        break;
                    case 1:
                        isWhitePixel = isWhitePixelM16A2(grenzwertRot, sourceRed, sourceGreen, sourceBlue, spreizung, grauToleranz);
                        break;
                }

                // The output holds exactly two colours, (255,255,255) and (0,0,0), each with the
                // source alpha. getAnzahlBlackPixel relies on this when it counts only exact zeros
                // as black.
                if (isWhitePixel)
                {
                    pixelBuffer[k] = 255;
                    pixelBuffer[k + 1] = 255;
                    pixelBuffer[k + 2] = 255;
                    pixelBuffer[k + 3] = alphaChanel;
                    cntPixelWhite++;
                }
                else
                {
                    pixelBuffer[k] = 0;
                    pixelBuffer[k + 1] = 0;
                    pixelBuffer[k + 2] = 0;
                    pixelBuffer[k + 3] = alphaChanel;
                    cntPixelBlack++;
                }
            }

            // Writing the buffer back and unlocking must happen before the bitmap is returned,
            // because a bitmap that is still locked cannot be drawn or locked again by the caller.
            Marshal.Copy(pixelBuffer, 0, resultData.Scan0, pixelBuffer.Length);
            result.UnlockBits(resultData);
            return result;
        }

        /// <summary>
        /// Decides white for a pixel in three steps, and the first step that decides wins. First, a
        /// near-grey pixel with red below grenzwertRot is black. Next, a pixel inside the fixed
        /// colour band is white. Otherwise red above grenzwertRot is white. The spread between the
        /// largest and smallest channel measures how grey a pixel is.
        /// </summary>
        private static bool isWhitePixelDefaultM16A1(byte grenzwertRot, byte red, byte green, byte blue, byte spreizung, byte grauToleranz)
        {
            byte maxIgnoreRanderkennungColorGrauValue = red;
            if (green > maxIgnoreRanderkennungColorGrauValue)
            {
                maxIgnoreRanderkennungColorGrauValue = green;
            }

            if (blue > maxIgnoreRanderkennungColorGrauValue)
            {
                maxIgnoreRanderkennungColorGrauValue = blue;
            }

            byte minIgnoreRanderkennungColorGrauValue = red;
            if (green < minIgnoreRanderkennungColorGrauValue)
            {
                minIgnoreRanderkennungColorGrauValue = green;
            }

            if (blue < minIgnoreRanderkennungColorGrauValue)
            {
                minIgnoreRanderkennungColorGrauValue = blue;
            }

            // A spread below grauToleranz counts as grey. Example with grauToleranz 10 and
            // grenzwertRot 150: the pixel (120,118,121) has spread 121-118=3, which is below 10,
            // and red 120 is below 150, so it is black. A grey pixel with red at or above 150
            // falls through to the later tests.
            if (maxIgnoreRanderkennungColorGrauValue - minIgnoreRanderkennungColorGrauValue < grauToleranz)
            {
                if (red < grenzwertRot)
                {
                    return false;
                }
            }

            // Example with spreizung 20: the pixel (200,150,160) has red 200 in 186..219, green
            // 150 in 81..199 and blue 160 in 81..204, and |150-160|=10 is below 20, so it is white
            // even when grenzwertRot is above 200.
            if (red > 185 && red < 220 && green > 80 && green < 200 && blue > 80 && blue < 205 && Math.Abs(green - blue) < spreizung)
            {
                return true;
            }

            // The comparison is strict, so a red value equal to grenzwertRot ends up black.
            return red > grenzwertRot;
        }

        /// <summary>
        /// Works like the first M16 filter, but first sends four blue-heavy colour boxes to black
        /// before the grey test runs. Example: (100,100,200) falls into the first box, because blue
        /// 200&gt;190, green 100 lies in 41..180 and red 100 lies in 41..169, so it is black
        /// whatever the parameters are.
        /// </summary>
        private static bool isWhitePixelM16A2(byte grenzwertRot, byte red, byte green, byte blue, byte spreizung, byte grauToleranz) 
        {
            byte maxIgnoreRanderkennungColorGrauValue = red;
            if (green > maxIgnoreRanderkennungColorGrauValue)
            {
                maxIgnoreRanderkennungColorGrauValue = green;
            }

            if (blue > maxIgnoreRanderkennungColorGrauValue)
            {
                maxIgnoreRanderkennungColorGrauValue = blue;
            }

            byte minIgnoreRanderkennungColorGrauValue = red;
            if (green < minIgnoreRanderkennungColorGrauValue)
            {
                minIgnoreRanderkennungColorGrauValue = green;
            }

            if (blue < minIgnoreRanderkennungColorGrauValue)
            {
                minIgnoreRanderkennungColorGrauValue = blue;
            }

            // The four box tests run before the grey test and the band test, so a pixel inside a
            // box is black even if it would meet the red band or the grenzwertRot test further
            // down.
            if(blue > 190 && green > 40 && green < 181 && red > 40 && red < 170)
            {
                return false;
            }

            if (blue > 160 && green > 90 && green < 150 && red > 90 && red < 150)
            {
                return false;
            }

            if (blue > 138 && green > 0 && green < 80 && red > 0 && red < 138)
            {
                return false;
            }

            if (blue > 184 && green > 138 && green < 199 && red > 0 && red < 162)
            {
                return false;
            }

            // From here on the logic is the same as in isWhitePixelDefaultM16A1, including the
            // strict comparison at the end.
            if (maxIgnoreRanderkennungColorGrauValue - minIgnoreRanderkennungColorGrauValue < grauToleranz)
            {
                if (red < grenzwertRot)
                {
                    return false;
                }
            }

            if (red > 185 && red < 220 && green > 80 && green < 200 && blue > 80 && blue < 205 && Math.Abs(green - blue) < spreizung)
            {
                return true;
            }

            return red > grenzwertRot;
        }

        /// <summary>
        /// Counts the pixels that are strongly red without being near white, and returns true when
        /// that count stays below schwellwert. The result bitmap is created and locked only to take
        /// its stride for the buffer size, and it is disposed before returning.
        /// </summary>
        public static bool isBTMRezept(Bitmap sourceBitmap, int schwellwert, byte isBTMRotSchwellwert)
        {
            Bitmap result = new Bitmap(sourceBitmap.Width, sourceBitmap.Height, PixelFormat.Format32bppArgb);

            BitmapData SourceData = sourceBitmap.LockBits(new Rectangle(0, 0, sourceBitmap.Width, sourceBitmap.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

            BitmapData resultData = result.LockBits(new Rectangle(0, 0, result.Width, result.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);

            byte[] pixelBuffer = new byte[resultData.Stride * resultData.Height];

            Marshal.Copy(SourceData.Scan0, pixelBuffer, 0, pixelBuffer.Length);

            sourceBitmap.UnlockBits(SourceData);

            byte sourceRed = 0;
            byte sourceGreen = 0;
            byte sourceBlue = 0;

            // The counter is a long, so large images cannot overflow it before the comparison with
            // the int schwellwert.
            long cntRedPixel = 0;

            // This loop reads the channels in memory order, red at k+2, like the substitution
            // methods.
            for (int k = 0; k < pixelBuffer.Length; k += 4)
            {
                sourceRed = pixelBuffer[k + 2];
                sourceGreen = pixelBuffer[k + 1];
                sourceBlue = pixelBuffer[k];

                // 0xed is 237, so green and blue must both be 236 or less. Example with
                // isBTMRotSchwellwert 150: (200,100,100) is counted, while (200,240,100) is not,
                // because green 240 is not below 237.
                if (sourceRed > isBTMRotSchwellwert && sourceGreen < 0xed && sourceBlue < 0xed)
                {
                    cntRedPixel++;
                }
            }

            // The count is stored before the comparison, so callers can read the raw total
            // afterwards through lastRedPixelCounter.
            lastRedPixelCounter = cntRedPixel;

            result.UnlockBits(resultData);
            result.Dispose();

            // The test is strict. With schwellwert 500, a count of 499 returns true and a count of
            // 500 returns false.
            if (cntRedPixel < schwellwert)
            {
                return true;
            }
            else
            {
                return false;
            }        
        }

        /// <summary>
        /// Same layout as the M16 method: each filter gets the channels in red, green, blue order.
        /// An index outside 0 to 2 makes every pixel black.
        /// </summary>
        public static Bitmap ColorSubstitutionForBTM(Bitmap sourceBitmap, byte grauGrenzwert, byte grauToleranz, byte rotGrenzwert, int indexOfBTMAlgo)
        {
            Bitmap result = new Bitmap(sourceBitmap.Width, sourceBitmap.Height, PixelFormat.Format32bppArgb);

            BitmapData SourceData = sourceBitmap.LockBits(new Rectangle( 0, 0, sourceBitmap.Width, sourceBitmap.Height ), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

            BitmapData resultData = result.LockBits(new Rectangle(0, 0, result.Width, result.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);

            byte[] pixelBuffer = new byte[resultData.Stride * resultData.Height];

            Marshal.Copy(SourceData.Scan0, pixelBuffer, 0, pixelBuffer.Length);

            sourceBitmap.UnlockBits(SourceData);

            byte sourceBlue = 0;
            byte sourceGreen = 0;
            byte sourceRed = 0;

            byte alphaChanel = 0;

            for (int k = 0; k < pixelBuffer.Length; k += 4)
            {
                alphaChanel = pixelBuffer[k + 3];
                sourceBlue = pixelBuffer[k];
                sourceGreen = pixelBuffer[k + 1];
                sourceRed = pixelBuffer[k + 2];

                bool isWhitePixel = false;

                // The index picks one of three predicates that share a signature. All three get
                // grauToleranz as threshhold and grauGrenzwert as grenzwert.
                switch (indexOfBTMAlgo)
                {
                    case 0:
                        isWhitePixel = isWhiteDefaultBTMFilterA1(grauToleranz, grauGrenzwert, sourceRed, sourceGreen, sourceBlue, rotGrenzwert);
                        break;
                    case 1:
                        isWhitePixel = isWhiteByBTMFilterA2(grauToleranz, grauGrenzwert, sourceRed, sourceGreen, sourceBlue, rotGrenzwert);
                        break;
                    case 2:
                        isWhitePixel = isWhiteByBTMFilterA3(grauToleranz, grauGrenzwert, sourceRed, sourceGreen, sourceBlue, rotGrenzwert);
                        break;
                }

                if (isWhitePixel)
                {
                    pixelBuffer[k] = 255;
                    pixelBuffer[k + 1] = 255;
                    pixelBuffer[k + 2] = 255;
                    pixelBuffer[k + 3] = alphaChanel;
                }
                else
                {
                    pixelBuffer[k] = 0;
                    pixelBuffer[k + 1] = 0;
                    pixelBuffer[k + 2] = 0;
                    pixelBuffer[k + 3] = alphaChanel;
                }
            }

            Marshal.Copy(pixelBuffer, 0, resultData.Scan0, pixelBuffer.Length);
            result.UnlockBits(resultData);
            return result;
        }

        /// <summary>
        /// An ordered chain of colour rules in which the first matching rule returns. The early
        /// rules send nearly pure blue-channel-free pixels to white and several saturated or
        /// blue-tinted colour ranges to black. Only the pixels that no rule catches reach the
        /// spread and brightness test and then the red test. Rules must keep this order: moving one
        /// changes which pixels it can still reach.
        /// </summary>
        private static bool isWhiteDefaultBTMFilterA1(byte threshhold, byte grenzwert, byte sourceRed, byte sourceGreen, byte sourceBlue, byte grenzwertRot)
        {
            byte maxIgnoreRanderkennungColorGrauValue = sourceRed;
            if (sourceGreen > maxIgnoreRanderkennungColorGrauValue)
            {
                maxIgnoreRanderkennungColorGrauValue = sourceGreen;
            }

            if (sourceBlue > maxIgnoreRanderkennungColorGrauValue)
            {
                maxIgnoreRanderkennungColorGrauValue = sourceBlue;
            }

            byte minIgnoreRanderkennungColorGrauValue = sourceRed;
            if (sourceGreen < minIgnoreRanderkennungColorGrauValue)
            {
                minIgnoreRanderkennungColorGrauValue = sourceGreen;
            }

            if (sourceBlue < minIgnoreRanderkennungColorGrauValue)
            {
                minIgnoreRanderkennungColorGrauValue = sourceBlue;
            }

            //ACHTUNG: HIER SIND NUR DIE UNVERÄNDERTEN ANSCHLÜSSE ERSTER PRIO DEFINiERT
            //DIE KÖNNEN SELBST WENN SPÄTER NOCH SCHLIMMERE ENTDECKT WERDEN SCHLIMMER FÄLLT MAN HIER AUS!!!!
            //PER EDGE-RULE KOMMEN NUR DEFINITIV UNVERÄNDERTE ANSCHLÜSSE REIN. DENEN NIE ANFASSEN

            //Rein Blau Hintergrund wird Weiß.
            if(sourceBlue < 15 && sourceGreen < 15 && sourceRed > 5)
            {
                // This rule runs before the pure-red rule below, so (100,3,3) turns white here
                // even though red 100<130 and green and blue below 5 would otherwise match the
                // pure-red rule.
                return true;
            }

            //Rein Blau aber mit mehr ROT-Anteil wird WEISS
            //Das ist eine Lücke falls BLAU von unten (nach Rot) durchscheint wird es weiß
            if (sourceBlue < 15 && sourceGreen < 15 && sourceRed > 90)
            {
                return true;
            }

            // Same mid-blue box as the second box in isWhitePixelM16A2. Example: (120,120,200)
            // turns black here.
            if (sourceBlue > 160 && sourceGreen > 90 && sourceGreen < 150 && sourceRed > 90 && sourceRed < 150)
            {
                return false;
            }

            //Reines Rot wird Schwarz
            if (sourceRed < 130 && sourceGreen < 5 && sourceBlue < 5)
            {
                return false;
            }

            //Reines Grün wird Schwarz
            if (sourceGreen < 130 && sourceRed < 5 && sourceBlue < 5)
            {
                return false;
            }

            //Reines Blau wir Schwarz
            if (sourceBlue < 130 && sourceGreen < 5 && sourceRed < 5)
            {
                return false;
            }

            //Rot-Änderung für Testfall1: Blaues Raster auf Rot muss Schwarz werden!
            //Blaues Raster (demnach auch Blau-Anteile) dürfen niemals in ein schöneres Weiß transportiert werden!
            //Siehe dazu TestFall1 in ApoAbgleichTest: BTMBlauerRasterUeberGruen wird ansonten weiß falsch kommt demnach auch in Spapps so 
            //an aber man erkennt es eben nicht weil das alles Gut gestrichen ist :-(
            if (sourceBlue > 170 && sourceGreen < 50 && sourceRed < 50)
            {
                return false;
            }

            //helle blaue Pixel (z.B. durch blaues Raster durchscheinen) wird Schwarz weil sourceRed und sourceGreen < 160
            if (sourceBlue > 230 && sourceGreen < 160 && sourceRed < 160)
            {
                return false;
            }

            //helle Pixel durch blaues Raster durchscheinen (wobei blau verschwindet) wird Schwarz
            if (sourceBlue > 250 && sourceGreen < 220 && sourceRed < 220)
            {
                return false;
            }

            //helle grau Rot/Grauverlauf Pixel werden schwarz gened
            if (sourceBlue > 100 && sourceGreen < 100 && sourceRed < 100 && ((sourceGreen - sourceRed) < 20) && (sourceRed - sourceGreen) < 20)
            {
                return false;
            }

            //Die 2-Farben-Eckenverlaufs (von Rot in Grün) an den STDRasterEckfeldern ebenfalls aus Weiß :-(.
            //Sonst bleiben die Rand-Eckpixel voll gefärbt und das wäre ja blöde in der Edge-Detection kommen nachher nur ZWEI Eck-Pixel versptzt an!!!!
            if (sourceRed < 130 && sourceGreen < 130 && sourceBlue < 5)
            {
                return false;
            }
            if (sourceBlue < 130 && sourceRed < 130 && sourceGreen < 5)
            {
                return false;
            }
            // A byte never exceeds 255, so this test passes whenever green is below 130 and red is
            // below 5. Example: (0,120,200) gets through every earlier rule and turns black here.
            if (sourceBlue <= 255 && sourceGreen < 130 && sourceRed < 5)
            {
                return false;
            }

            //ACHTUNG: KANN ABER AUCH in TestFall 1 Zitrone (helles Rot mit Schwarz belegt werden
            if (sourceBlue < 90 && sourceBlue > 55 && sourceGreen < 90 && sourceGreen > 55 && sourceRed > 80 && sourceRed < 130)
            {
                return false;
            }

            // Reached only by pixels that no earlier rule caught. Example with threshhold 30,
            // grenzwert 200 and grenzwertRot 150: (120,125,118) has spread 7, which is not above
            // 30, and a maximum of 125, which is not above 200, and red 120 is not above 150, so
            // it ends black. (240,238,236) passes every earlier rule, and its maximum 240 is above
            // 200, so it is white.
            if ((maxIgnoreRanderkennungColorGrauValue - minIgnoreRanderkennungColorGrauValue > threshhold) || maxIgnoreRanderkennungColorGrauValue > grenzwert)
            {
                return true;
            }

            // A last chance for dark or low-contrast pixels: enough red alone still makes the
            // pixel white.
            if (sourceRed > grenzwertRot)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Like the first BTM filter, with two differences. A red-dominant pixel is made white near
        /// the top of the chain. The four blue boxes of isWhitePixelM16A2 are added. Here
        /// grenzwertRot is used only in that early red test; the chain ends with the spread and
        /// brightness test and has no red fallback.
        /// </summary>
        private static bool isWhiteByBTMFilterA2(byte threshhold, byte grenzwert, byte sourceRed, byte sourceGreen, byte sourceBlue, byte grenzwertRot)
        {
            byte maxIgnoreRanderkennungColorGrauValue = sourceRed;
            if (sourceGreen > maxIgnoreRanderkennungColorGrauValue)
            {
                maxIgnoreRanderkennungColorGrauValue = sourceGreen;
            }

            if (sourceBlue > maxIgnoreRanderkennungColorGrauValue)
            {
                maxIgnoreRanderkennungColorGrauValue = sourceBlue;
            }

            byte minIgnoreRanderkennungColorGrauValue = sourceRed;
            if (sourceGreen < minIgnoreRanderkennungColorGrauValue)
            {
                minIgnoreRanderkennungColorGrauValue = sourceGreen;
            }

            if (sourceBlue < minIgnoreRanderkennungColorGrauValue)
            {
                minIgnoreRanderkennungColorGrauValue = sourceBlue;
            }

            //ACHTUNG: HIER SIND NUR DIE UNVERÄNDERTEN ANSCHLÜSSE ERSTER PRIO DEFINiERT
            //DIE KÖNNEN SELBST WENN SPÄTER NOCH SCHLIMMERE ENTDECKT WERDEN SCHLIMMER FÄLLT MAN HIER AUS!!!!
            //PER EDGE-RULE KOMMEN NUR DEFINITIV UNVERÄNDERTE ANSCHLÜSSE REIN. DENEN NIE ANFASSEN

            //Rein Blau Hintergrund wird Weiß.
            if (sourceBlue < 15 && sourceGreen < 15 && sourceRed > 5)
            {
                return true;
            }

            // Red must exceed grenzwertRot and also be strictly greater than both other channels.
            // Example with grenzwertRot 150: (180,100,120) is white here, before any black rule
            // can catch it, while (180,190,120) is not, because green is larger.
            if (sourceRed > grenzwertRot && sourceRed > sourceGreen && sourceRed > sourceBlue)
            {
                return true;
            }

            //Rein Blau aber mit mehr ROT-Anteil wird WEISS
            //Das ist eine Lücke falls BLAU von unten (nach Rot) durchscheint wird es weiß
            if (sourceBlue < 15 && sourceGreen < 15 && sourceRed > 90)
            {
                return true;
            }

            // The same four blue boxes as in isWhitePixelM16A2, checked in the same order.
            if (sourceBlue > 190 && sourceGreen > 40 && sourceGreen < 181 && sourceRed > 40 && sourceRed < 170)
            {
                return false;
            }

            if (sourceBlue > 160 && sourceGreen > 90 && sourceGreen < 150 && sourceRed > 90 && sourceRed < 150)
            {
                return false;
            }

            if (sourceBlue > 138 && sourceGreen > 0 && sourceGreen < 80 && sourceRed > 0 && sourceRed < 138)
            {
                return false;
            }

            if (sourceBlue > 184 && sourceGreen > 138 && sourceGreen < 199 && sourceRed > 0 && sourceRed < 162)
            {
                return false;
            }

            //Reines Grün wird Schwarz
            if (sourceGreen < 130 && sourceRed < 5 && sourceBlue < 5)
            {
                return false;
            }

            //Reines Blau wir Schwarz
            if (sourceBlue < 130 && sourceGreen < 5 && sourceRed < 5)
            {
                return false;
            }

            //Rot-Änderung für Testfall1: Blaues Raster auf Rot muss Schwarz werden!
            //Blaues Raster (demnach auch Blau-Anteile) dürfen niemals in ein schöneres Weiß transportiert werden!
            //Siehe dazu TestFall1 in ApoAbgleichTest: BTMBlauerRasterUeberGruen wird ansonten weiß falsch kommt demnach auch in Spapps so 
            //an aber man erkennt es eben nicht weil das alles Gut gestrichen ist :-(
            if (sourceBlue > 170 && sourceGreen < 50 && sourceRed < 50)
            {
                return false;
            }

            //helle blaue Pixel (z.B. durch blaues Raster durchscheinen) wird Schwarz weil sourceRed und sourceGreen < 160
            if (sourceBlue > 230 && sourceGreen < 160 && sourceRed < 160)
            {
                return false;
            }

            //helle Pixel durch blaues Raster durchscheinen (wobei blau verschwindet) wird Schwarz
            if (sourceBlue > 250 && sourceGreen < 220 && sourceRed < 220)
            {
                return false;
            }

            //helle grau Rot/Grauverlauf Pixel werden schwarz gened
            if (sourceBlue > 100 && sourceGreen < 100 && sourceRed < 100 && ((sourceGreen - sourceRed) < 20) && (sourceRed - sourceGreen) < 20)
            {
                return false;
            }

            //Die 2-Farben-Eckenverlaufs (von Rot in Grün) an den STDRasterEckfeldern ebenfalls aus Weiß :-(.
            //Sonst bleiben die Rand-Eckpixel voll gefärbt und das wäre ja blöde in der Edge-Detection kommen nachher nur ZWEI Eck-Pixel versptzt an!!!!
            if (sourceBlue <= 255 && sourceGreen < 130 && sourceRed < 5)
            {
                return false;
            }

            //ACHTUNG: KANN ABER AUCH in TestFall 1 Zitrone (helles Rot mit Schwarz belegt werden
            if (sourceBlue < 90 && sourceBlue > 55 && sourceGreen < 90 && sourceGreen > 55 && sourceRed > 80 && sourceRed < 130)
            {
                return false;
            }

            // With threshhold 30 and grenzwert 200, a leftover pixel such as (120,125,118) is
            // black here. In the first BTM filter a red value above grenzwertRot could still turn
            // it white at this point.
            if ((maxIgnoreRanderkennungColorGrauValue - minIgnoreRanderkennungColorGrauValue > threshhold) || maxIgnoreRanderkennungColorGrauValue > grenzwert)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The same chain as isWhiteByBTMFilterA2, but without its opening rule that turns nearly
        /// pure blue-channel-free pixels white, so such dark pixels now go through the remaining
        /// rules.
        /// </summary>
        private static bool isWhiteByBTMFilterA3(byte threshhold, byte grenzwert, byte sourceRed, byte sourceGreen, byte sourceBlue, byte grenzwertRot)
        {
            byte maxIgnoreRanderkennungColorGrauValue = sourceRed;
            if (sourceGreen > maxIgnoreRanderkennungColorGrauValue)
            {
                maxIgnoreRanderkennungColorGrauValue = sourceGreen;
            }

            if (sourceBlue > maxIgnoreRanderkennungColorGrauValue)
            {
                maxIgnoreRanderkennungColorGrauValue = sourceBlue;
            }

            byte minIgnoreRanderkennungColorGrauValue = sourceRed;
            if (sourceGreen < minIgnoreRanderkennungColorGrauValue)
            {
                minIgnoreRanderkennungColorGrauValue = sourceGreen;
            }

            if (sourceBlue < minIgnoreRanderkennungColorGrauValue)
            {
                minIgnoreRanderkennungColorGrauValue = sourceBlue;
            }

            // Example with grenzwertRot 150, threshhold 30 and grenzwert 200: (10,5,3) would be
            // white in isWhiteByBTMFilterA2 through its first rule. Here it fails this test and
            // the next one (red 10 is not above 90), matches no black rule, and has spread 7 and a
            // maximum of 10, so it ends black.
            if (sourceRed > grenzwertRot && sourceRed > sourceGreen && sourceRed > sourceBlue)
            {
                return true;
            }

            //Rein Blau aber mit mehr ROT-Anteil wird WEISS
            //Das ist eine Lücke falls BLAU von unten (nach Rot) durchscheint wird es weiß
            if (sourceBlue < 15 && sourceGreen < 15 && sourceRed > 90)
            {
                return true;
            }

            if (sourceBlue > 190 && sourceGreen > 40 && sourceGreen < 181 && sourceRed > 40 && sourceRed < 170)
            {
                return false;
            }

            if (sourceBlue > 160 && sourceGreen > 90 && sourceGreen < 150 && sourceRed > 90 && sourceRed < 150)
            {
                return false;
            }

            if (sourceBlue > 138 && sourceGreen > 0 && sourceGreen < 80 && sourceRed > 0 && sourceRed < 138)
            {
                return false;
            }

            if (sourceBlue > 184 && sourceGreen > 138 && sourceGreen < 199 && sourceRed > 0 && sourceRed < 162)
            {
                return false;
            }

            //Reines Grün wird Schwarz
            if (sourceGreen < 130 && sourceRed < 5 && sourceBlue < 5)
            {
                return false;
            }

            //Reines Blau wir Schwarz
            if (sourceBlue < 130 && sourceGreen < 5 && sourceRed < 5)
            {
                return false;
            }

            //Rot-Änderung für Testfall1: Blaues Raster auf Rot muss Schwarz werden!
            //Blaues Raster (demnach auch Blau-Anteile) dürfen niemals in ein schöneres Weiß transportiert werden!
            //Siehe dazu TestFall1 in ApoAbgleichTest: BTMBlauerRasterUeberGruen wird ansonten weiß falsch kommt demnach auch in Spapps so 
            //an aber man erkennt es eben nicht weil das alles Gut gestrichen ist :-(
            if (sourceBlue > 170 && sourceGreen < 50 && sourceRed < 50)
            {
                return false;
            }

            //helle blaue Pixel (z.B. durch blaues Raster durchscheinen) wird Schwarz weil sourceRed und sourceGreen < 160
            if (sourceBlue > 230 && sourceGreen < 160 && sourceRed < 160)
            {
                return false;
            }

            //helle Pixel durch blaues Raster durchscheinen (wobei blau verschwindet) wird Schwarz
            if (sourceBlue > 250 && sourceGreen < 220 && sourceRed < 220)
            {
                return false;
            }

            //helle grau Rot/Grauverlauf Pixel werden schwarz gened
            if (sourceBlue > 100 && sourceGreen < 100 && sourceRed < 100 && ((sourceGreen - sourceRed) < 20) && (sourceRed - sourceGreen) < 20)
            {
                return false;
            }

            //Die 2-Farben-Eckenverlaufs (von Rot in Grün) an den STDRasterEckfeldern ebenfalls aus Weiß :-(.
            //Sonst bleiben die Rand-Eckpixel voll gefärbt und das wäre ja blöde in der Edge-Detection kommen nachher nur ZWEI Eck-Pixel versptzt an!!!!
            if (sourceBlue <= 255 && sourceGreen < 130 && sourceRed < 5)
            {
                return false;
            }

            //ACHTUNG: KANN ABER AUCH in TestFall 1 Zitrone (helles Rot mit Schwarz belegt werden
            if (sourceBlue < 90 && sourceBlue > 55 && sourceGreen < 90 && sourceGreen > 55 && sourceRed > 80 && sourceRed < 130)
            {
                return false;
            }

            // Only the spread and brightness test decides for leftover pixels, exactly as at the
            // end of isWhiteByBTMFilterA2.
            if ((maxIgnoreRanderkennungColorGrauValue - minIgnoreRanderkennungColorGrauValue > threshhold) || maxIgnoreRanderkennungColorGrauValue > grenzwert)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns a new Format32bppArgb bitmap of the same size with the source drawn into it, for
        /// example to turn an indexed or 24-bit scan into 32-bit ARGB. The caller owns the result.
        /// </summary>
        public static Bitmap Format32bppArgbCopy(Bitmap sourceBitmap)
        {
            Bitmap result = new Bitmap(sourceBitmap.Width, sourceBitmap.Height, PixelFormat.Format32bppArgb);
            using (Graphics gr = Graphics.FromImage(result))
            {
                gr.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                gr.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                gr.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                gr.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                // The source and destination rectangles have the same size in pixels, so the image
                // is copied without scaling, and the quality settings only affect how edges are
                // sampled.
                gr.DrawImage(sourceBitmap, new Rectangle(0, 0, sourceBitmap.Width, sourceBitmap.Height), new Rectangle(0, 0, sourceBitmap.Width, sourceBitmap.Height), GraphicsUnit.Pixel);
            }
            return result;
        }
        
        /// <summary>
        /// Encodes the bitmap as a TIFF with CCITT Group 4 compression and returns the encoded
        /// bytes.
        /// </summary>
        public static byte[] getBytesAsTiffCCITT4(Bitmap sourceBitmap)
        {
            ImageCodecInfo info = null;
     
            // GetEncoderInfo returns null when no installed encoder reports the MIME type
            // "image/tiff".
            info = GetEncoderInfo("image/tiff");

            System.Drawing.Imaging.Encoder enc = System.Drawing.Imaging.Encoder.Compression;
            EncoderParameters encParams = new EncoderParameters(1);

            // CCITT Group 4 is a one-bit-per-pixel fax compression, so the image is stored as pure
            // black and white. The masks from the substitution methods already have only those two
            // colours.
            EncoderParameter par = new EncoderParameter(enc, (long)EncoderValue.CompressionCCITT4);
            encParams.Param[0] = par;

            MemoryStream ms = new MemoryStream();
            sourceBitmap.Save(ms, info, encParams);
            
            // ToArray copies the whole stream content no matter where the stream position stands
            // after Save.
            return ms.ToArray();
        }

        /// <summary>
        /// Same encoding as getBytesAsTiffCCITT4, but returns the MemoryStream itself, which the
        /// caller then owns and must dispose.
        /// </summary>
        public static MemoryStream getMemoryAsTiffCCITT4(Bitmap sourceBitmap)
        {
            ImageCodecInfo info = null;

            info = GetEncoderInfo("image/tiff");

            System.Drawing.Imaging.Encoder enc = System.Drawing.Imaging.Encoder.Compression;
            EncoderParameters encParams = new EncoderParameters(1);

            EncoderParameter par = new EncoderParameter(enc, (long)EncoderValue.CompressionCCITT4);
            encParams.Param[0] = par;

            MemoryStream ms = new MemoryStream();
            sourceBitmap.Save(ms, info, encParams);
            
            return ms;
        }

        /// <summary>
        /// Linear search over the installed GDI+ encoders.
        /// </summary>
        private static ImageCodecInfo GetEncoderInfo(string mimeType)
        {
            int j;
            ImageCodecInfo[] encoders;
            encoders = ImageCodecInfo.GetImageEncoders();
            for (j = 0; j < encoders.Length; ++j)
            {
                // The MIME type is compared as an exact, case-sensitive string, and the first
                // encoder that matches is returned.
                if (encoders[j].MimeType == mimeType)
                    return encoders[j];
            }
            return null;
        }

        /// <summary>
        /// Draws the image through a colour matrix so that each of R, G and B becomes 0.3·R +
        /// 0.59·G + 0.11·B while alpha stays unchanged. The weights add up to 1, so white stays
        /// white. Example: (200,100,50) gives 60 + 59 + 5.5 = 124.5 in every channel.
        /// </summary>
        public static Bitmap GetGrayscale(Bitmap original)
        {
            //create a blank bitmap the same size as original

            Bitmap newBitmap = new Bitmap(original.Width, original.Height);

            //get a graphics object from the new image

            Graphics g = Graphics.FromImage(newBitmap);

            //create the grayscale ColorMatrix

            ColorMatrix colorMatrix = new ColorMatrix(new float[][]{
                    new float[] {.3f, .3f, .3f, 0, 0},
                    new float[] {.59f, .59f, .59f, 0, 0},
                    new float[] {.11f, .11f, .11f, 0, 0},
                    new float[] {0, 0, 0, 1, 0},
                    new float[] {0, 0, 0, 0, 1}});

            //create some image attributes

            ImageAttributes attributes = new ImageAttributes();

            //set the color matrix attribute

            attributes.SetColorMatrix(colorMatrix);

            //draw the original image on the new image

            //using the grayscale color matrix

            g.DrawImage(original, new Rectangle(0, 0, original.Width, original.Height),
                        0, 0, original.Width, original.Height, GraphicsUnit.Pixel, attributes);

            //dispose the Graphics object

            g.Dispose();

            // Bitmap(int,int) creates a Format32bppArgb image; the caller owns the returned
            // bitmap.
            return newBitmap;
        }

        /// <summary>
        /// Saves with the default JPEG encoder settings and returns the encoded bytes.
        /// </summary>
        public static byte[] GetByteDataAsJPGFromBitmap(Bitmap bmp)
        {
            MemoryStream ms = new MemoryStream();

            // JPEG is lossy, so a black-and-white mask saved here may decode to in-between values.
            // Exact-zero counting such as getAnzahlBlackPixel then gives a different total on the
            // decoded copy than on the original.
            bmp.Save(ms, ImageFormat.Jpeg);

            return ms.ToArray();
        }

        /// <summary>
        /// Counts the pixels whose red, green and blue are all exactly 0; this matches the black
        /// written by the substitution methods. The result bitmap is created only to size the
        /// buffer and is disposed before returning.
        /// </summary>
        public static long getAnzahlBlackPixel(Bitmap sourceBitmap)
        {
            Bitmap result = new Bitmap(sourceBitmap.Width, sourceBitmap.Height, PixelFormat.Format32bppArgb);

            BitmapData SourceData = sourceBitmap.LockBits(new Rectangle(0, 0, sourceBitmap.Width, sourceBitmap.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

            BitmapData resultData = result.LockBits(new Rectangle(0, 0, result.Width, result.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);

            byte[] pixelBuffer = new byte[resultData.Stride * resultData.Height];

            Marshal.Copy(SourceData.Scan0, pixelBuffer, 0, pixelBuffer.Length);

            sourceBitmap.UnlockBits(SourceData);

            byte sourceRed = 0;
            byte sourceGreen = 0;
            byte sourceBlue = 0;

            long cntBlackPixel = 0;
            long cntWhitePixel = 0;

            for (int k = 0; k < pixelBuffer.Length; k += 4)
            {
                sourceRed = pixelBuffer[k + 2];
                sourceGreen = pixelBuffer[k + 1];
                sourceBlue = pixelBuffer[k];

                // Alpha is ignored, so a fully transparent pixel with zero colour channels also
                // counts as black. A pixel of (1,0,0) does not count.
                if (sourceRed == 0 && sourceGreen == 0 && sourceBlue == 0)
                    cntBlackPixel++;
                else
                    cntWhitePixel++;
            }
            result.UnlockBits(resultData);
            result.Dispose();
            return cntBlackPixel;
        }

        /// <summary>
        /// Counts bluish pixels using fixed limits. It uses the same scaffold as
        /// getAnzahlBlackPixel, and the total of other pixels is kept but not returned.
        /// </summary>
        public static long getAnzahlBluePixel(Bitmap sourceBitmap)
        {
            Bitmap result = new Bitmap(sourceBitmap.Width, sourceBitmap.Height, PixelFormat.Format32bppArgb);

            BitmapData SourceData = sourceBitmap.LockBits(new Rectangle(0, 0, sourceBitmap.Width, sourceBitmap.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

            BitmapData resultData = result.LockBits(new Rectangle(0, 0, result.Width, result.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);

            byte[] pixelBuffer = new byte[resultData.Stride * resultData.Height];

            Marshal.Copy(SourceData.Scan0, pixelBuffer, 0, pixelBuffer.Length);

            sourceBitmap.UnlockBits(SourceData);

            byte sourceRed = 0;
            byte sourceGreen = 0;
            byte sourceBlue = 0;

            long cntBluePixel = 0;
            long cntOtherPixel = 0;

            for (int k = 0; k < pixelBuffer.Length; k += 4)
            {
                sourceRed = pixelBuffer[k + 2];
                sourceGreen = pixelBuffer[k + 1];
                sourceBlue = pixelBuffer[k];

                // Example: (100,100,200) counts as blue. (150,100,200) does not, because red must
                // stay below 150.
                if (sourceRed < 150 && sourceBlue > 130 && sourceGreen < 150)
                    cntBluePixel++;
                else
                    cntOtherPixel++;
            }
            result.UnlockBits(resultData);
            result.Dispose();
            return cntBluePixel;
        }

        /// <summary>
        /// Counts red-, green- and blue-leaning pixels in one pass and returns the three totals in
        /// a PixelInfo.
        /// </summary>
        public static PixelInfo getPixelInfo(Bitmap sourceBitmap)
        {
            Bitmap result = new Bitmap(sourceBitmap.Width, sourceBitmap.Height, PixelFormat.Format32bppArgb);

            BitmapData SourceData = sourceBitmap.LockBits(new Rectangle(0, 0, sourceBitmap.Width, sourceBitmap.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

            BitmapData resultData = result.LockBits(new Rectangle(0, 0, result.Width, result.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);

            byte[] pixelBuffer = new byte[resultData.Stride * resultData.Height];

            Marshal.Copy(SourceData.Scan0, pixelBuffer, 0, pixelBuffer.Length);

            sourceBitmap.UnlockBits(SourceData);

            byte red = 0;
            byte green = 0;
            byte blue = 0;

            long cntBluePixel = 0;
            long cntRedPixel = 0;
            long cntGreenPixel = 0;

            for (int k = 0; k < pixelBuffer.Length; k += 4)
            {
                red = pixelBuffer[k + 2];
                green = pixelBuffer[k + 1];
                blue = pixelBuffer[k];

                // The three tests are independent ifs, so one pixel can count toward several
                // colours or toward none. Example: (140,140,0) meets both the green and the red
                // test, and (200,200,200) meets neither.
                if (red < 150 && green > 130 && blue < 150)
                    cntGreenPixel++;
                if (green < 150 && red > 130 && blue < 150)
                    cntRedPixel++;
                if (red < 150 && blue > 130 && green < 150)
                    cntBluePixel++;
            }
            result.UnlockBits(resultData);
            result.Dispose();
            // The arguments are passed in red, green, blue order, which differs from the order in
            // which the counters are declared.
            return new PixelInfo(cntRedPixel, cntGreenPixel, cntBluePixel);
        }

        /// <summary>
        /// Counts the black pixels of the bitmap and compares the total with the signature
        /// threshold; a count equal to the threshold counts as present.
        /// </summary>
        public static bool isSignaturVorhanden(Bitmap sourceBitmap)
        {
            return getAnzahlBlackPixel(sourceBitmap) >= ApoKonfig.anzahlSWPixelSignaturSchwellwert;
        }

        /// <summary>
        /// Same as the signature check, but compares against the date threshold.
        /// </summary>
        public static bool isDatumVorhanden(Bitmap sourceBitmap)
        {
             return  getAnzahlBlackPixel(sourceBitmap) >= ApoKonfig.anzahlSWPixelDatumSchwellwert;
        }

        /// <summary>
        /// Takes a count that the caller already has, for example from getAnzahlBlackPixel, so the
        /// image is not scanned a second time.
        /// </summary>
        public static bool isSignaturVorhanden(long anzahlBlackPixel)
        {
            return anzahlBlackPixel >= ApoKonfig.anzahlSWPixelSignaturSchwellwert;
        }

        /// <summary>
        /// The same inclusive date comparison, using a count the caller already has.
        /// </summary>
        public static bool isDatumVorhanden(long anzahlBlackPixel)
        {
            return anzahlBlackPixel >= ApoKonfig.anzahlSWPixelDatumSchwellwert;
        }

        /// <summary>
        /// Copies the region (x, y, width, height) of the bitmap to the top-left corner of a new
        /// Format32bppArgb bitmap of effektiveWidth by effektiveHeigth. Whatever of the drawn
        /// region lies outside that size is cut off.
        /// </summary>
        private static Bitmap getPartOfBitmap(Bitmap bitmap, int x, int y, int width, int height, int effektiveWidth, int effektiveHeigth)
        {
            Rectangle SourceRectangle = new Rectangle(x, y, width, height);

            Bitmap result = new Bitmap(effektiveWidth, effektiveHeigth, PixelFormat.Format32bppArgb);

            Graphics resultGraphics = Graphics.FromImage(result);

            try
            {
                // The finally block disposes the Graphics object even when DrawImage throws; on
                // success the caller owns the returned bitmap.
                resultGraphics.DrawImage(bitmap, 0, 0, SourceRectangle, GraphicsUnit.Pixel);
                return result;
            }
            finally
            {
                resultGraphics.Dispose();
            }
        }

        public static Bitmap getBacksidePartForSignatur(Bitmap fullRezeptBitmap)
        {
            // The source region runs from x 242 to 642 and from y 80 to 300, and only what lands
            // in the 158 by 106 output is kept.
            return getPartOfBitmap(fullRezeptBitmap, 242, 80, 400, 220, 158, 106);
        }

        public static Bitmap getBacksidePartForDatum(Bitmap fullRezeptBitmap)
        {
            // The source region runs from x 65 to 245 and from y 80 to 300, and only what lands in
            // the 87 by 106 output is kept.
            return getPartOfBitmap(fullRezeptBitmap, 65, 80, 180, 220, 87, 106);
        }

        /// <summary>
        /// A three-step decision like the M16 filters, but centred on blue. A near-grey pixel whose
        /// red is below grenzwertBlue is black. A pixel with blue above cutoffBlue and both other
        /// channels below cutoffOther is white. Otherwise the result is blue &gt; grenzwertBlue.
        /// </summary>
        private static bool isWhitePixelBlueFilter(byte grenzwertBlue, byte red, byte green, byte blue, byte cutoffBlue, byte grauToleranz, byte cutoffOther)
        {
            byte maxIgnoreRanderkennungColorGrauValue = blue;
            if (green > maxIgnoreRanderkennungColorGrauValue)
            {
                maxIgnoreRanderkennungColorGrauValue = green;
            }

            if (red > maxIgnoreRanderkennungColorGrauValue)
            {
                maxIgnoreRanderkennungColorGrauValue = red;
            }

            byte minIgnoreRanderkennungColorGrauValue = blue;
            if (green < minIgnoreRanderkennungColorGrauValue)
            {
                minIgnoreRanderkennungColorGrauValue = green;
            }

            if (red < minIgnoreRanderkennungColorGrauValue)
            {
                minIgnoreRanderkennungColorGrauValue = red;
            }

            // Example with grauToleranz 10 and grenzwertBlue 150: (100,100,100) has spread 0 and
            // red 100<150, so it is black.
            if (maxIgnoreRanderkennungColorGrauValue - minIgnoreRanderkennungColorGrauValue < grauToleranz)
            {
                if (red < grenzwertBlue)
                {
                    return false;
                }
            }

            // Example with cutoffBlue 180 and cutoffOther 100: (50,60,220) is white here.
            if (blue > cutoffBlue && green < cutoffOther && red < cutoffOther)
            {
                return true;
            }

            // A strict comparison, so blue equal to grenzwertBlue is black.
            return blue > grenzwertBlue;
        }

        /// <summary>
        /// The filter gets the channels in red, green, blue order. Each call writes the pixel counts
        /// to the console.
        /// </summary>
        public static Bitmap ColorSubstitutionPKVBlue(Bitmap sourceBitmap, byte grenzwertBlue, byte cutoffBlue, byte grauToleranz, byte cutoffOther)
        {
            Bitmap result = new Bitmap(sourceBitmap.Width, sourceBitmap.Height, PixelFormat.Format32bppArgb);

            BitmapData SourceData = sourceBitmap.LockBits(new Rectangle(0, 0, sourceBitmap.Width, sourceBitmap.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

            BitmapData resultData = result.LockBits(new Rectangle(0, 0, result.Width, result.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);

            byte[] pixelBuffer = new byte[resultData.Stride * resultData.Height];

            Marshal.Copy(SourceData.Scan0, pixelBuffer, 0, pixelBuffer.Length);

            sourceBitmap.UnlockBits(SourceData);

            byte blue = 0;
            byte green = 0;
            byte red = 0;

            byte alphaChanel = 0;

            long cntPixelWhite = 0;
            long cntPixelBlack = 0;

            for (int k = 0; k < pixelBuffer.Length; k += 4)
            {
                alphaChanel = pixelBuffer[k + 3];
                blue = pixelBuffer[k];
                green = pixelBuffer[k + 1];
                red = pixelBuffer[k + 2];

                if (isWhitePixelBlueFilter(grenzwertBlue, red, green, blue, cutoffBlue, grauToleranz, cutoffOther))
                {
                    pixelBuffer[k] = 255;
                    pixelBuffer[k + 1] = 255;
                    pixelBuffer[k + 2] = 255;
                    pixelBuffer[k + 3] = alphaChanel;
                    cntPixelWhite++;
                }
                else
                {
                    pixelBuffer[k] = 0;
                    pixelBuffer[k + 1] = 0;
                    pixelBuffer[k + 2] = 0;
                    pixelBuffer[k + 3] = alphaChanel;
                    cntPixelBlack++;
                }
            }

            // Printed once per call after the loop. Summe equals the number of pixels in the
            // buffer, so it is width times height.
            Console.WriteLine("--------------------------------------------");
            Console.WriteLine(DateTime.Now);
            Console.WriteLine("cntPixelWhite: " + cntPixelWhite.ToString());
            Console.WriteLine("cntPixelBlack: " + cntPixelBlack.ToString());
            Console.WriteLine("Summe: " + (cntPixelBlack + cntPixelWhite).ToString());

            Marshal.Copy(pixelBuffer, 0, resultData.Scan0, pixelBuffer.Length);
            result.UnlockBits(resultData);
            return result;
        }

        /// <summary>
        /// The green counterpart of isWhitePixelBlueFilter, with green used for the cutoff and the
        /// final test. Example with cutoffGreen 180 and cutoffOther 100: (40,200,50) is white.
        /// </summary>
        private static bool isWhitePixelGreenFilter(byte grenzwertGreen, byte red, byte green, byte blue, byte cutoffGreen, byte grauToleranz, byte cutoffOther)
        {
            byte maxIgnoreRanderkennungColorGrauValue = green;
            if (blue > maxIgnoreRanderkennungColorGrauValue)
            {
                maxIgnoreRanderkennungColorGrauValue = blue;
            }

            if (red > maxIgnoreRanderkennungColorGrauValue)
            {
                maxIgnoreRanderkennungColorGrauValue = red;
            }

            byte minIgnoreRanderkennungColorGrauValue = green;
            if (blue < minIgnoreRanderkennungColorGrauValue)
            {
                minIgnoreRanderkennungColorGrauValue = blue;
            }

            if (red < minIgnoreRanderkennungColorGrauValue)
            {
                minIgnoreRanderkennungColorGrauValue = red;
            }

            // As in the blue filter, the grey test compares red, not green, with grenzwertGreen.
            // Example with grauToleranz 10 and grenzwertGreen 150: (120,122,121) is black.
            if (maxIgnoreRanderkennungColorGrauValue - minIgnoreRanderkennungColorGrauValue < grauToleranz)
            {
                if (red < grenzwertGreen)
                {
                    return false;
                }
            }

            if (green > cutoffGreen && blue < cutoffOther && red < cutoffOther)
            {
                return true;
            }

            // A strict comparison, so green equal to grenzwertGreen is black.
            return green > grenzwertGreen;
        }

        /// <summary>
        /// Same structure as the blue PKV method, with the same channel order and the same console
        /// output per call.
        /// </summary>
        public static Bitmap ColorSubstitutionPKVGreen(Bitmap sourceBitmap, byte grenzwertGreen, byte cutoffGreen, byte grauToleranz, byte cutoffOther)
        {
            Bitmap result = new Bitmap(sourceBitmap.Width, sourceBitmap.Height, PixelFormat.Format32bppArgb);

            BitmapData SourceData = sourceBitmap.LockBits(new Rectangle(0, 0, sourceBitmap.Width, sourceBitmap.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

            BitmapData resultData = result.LockBits(new Rectangle(0, 0, result.Width, result.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);

            byte[] pixelBuffer = new byte[resultData.Stride * resultData.Height];

            Marshal.Copy(SourceData.Scan0, pixelBuffer, 0, pixelBuffer.Length);

            sourceBitmap.UnlockBits(SourceData);

            byte blue = 0;
            byte green = 0;
            byte red = 0;
            
            byte alphaChanel = 0;

            long cntPixelWhite = 0;
            long cntPixelBlack = 0;

            for (int k = 0; k < pixelBuffer.Length; k += 4)
            {
                alphaChanel = pixelBuffer[k + 3];
                blue = pixelBuffer[k];
                green = pixelBuffer[k + 1];
                red = pixelBuffer[k + 2];

                if (isWhitePixelGreenFilter(grenzwertGreen, red, green, blue, cutoffGreen, grauToleranz, cutoffOther))
                {
                    pixelBuffer[k] = 255;
                    pixelBuffer[k + 1] = 255;
                    pixelBuffer[k + 2] = 255;
                    pixelBuffer[k + 3] = alphaChanel;
                    cntPixelWhite++;
                }
                else
                {
                    pixelBuffer[k] = 0;
                    pixelBuffer[k + 1] = 0;
                    pixelBuffer[k + 2] = 0;
                    pixelBuffer[k + 3] = alphaChanel;
                    cntPixelBlack++;
                }
            }

            // The same console report as in the blue PKV method: a separator line, the current
            // time, then the white, black and total pixel counts.
            Console.WriteLine("--------------------------------------------");
            Console.WriteLine(DateTime.Now);
            Console.WriteLine("cntPixelWhite: " + cntPixelWhite.ToString());
            Console.WriteLine("cntPixelBlack: " + cntPixelBlack.ToString());
            Console.WriteLine("Summe: " + (cntPixelBlack + cntPixelWhite).ToString());

            Marshal.Copy(pixelBuffer, 0, resultData.Scan0, pixelBuffer.Length);
            result.UnlockBits(resultData);
            return result;
        }
    }
}
