/*
 * Rates a password by counting how many of five criteria it meets: a digit, an uppercase letter, a
 * lowercase letter, one character from a fixed special set, and a length of eight or more. The
 * score from 0 to 5 is then mapped to a bar position, a color and a German label.
 */
using System;
using System.Drawing;
using System.Text.RegularExpressions;

namespace De.BradeFen.CommonLib
{
    public class PassScore
    {
        private int score;
        public int Score
        {
            get { return score; }
            set { score = value; }
        }

        public PassScore(int score)
        {
            this.score = score;
        }

        /// <summary>
        /// A score of 0 returns 100, the same as 5, so an empty password shows a full bar drawn in
        /// black.
        /// </summary>
        public int getBarPosition()
        {
            if (score == 1) return 20;
            if (score == 2) return 40;
            if (score == 3) return 60;
            if (score == 4) return 80;
            return 100;
        }

        public Color getStrengthAsColor()
        {
            if (score == 1) return Color.Red;
            if (score == 2) return Color.LightSalmon;
            if (score == 3) return Color.Orange;
            if (score == 4) return Color.LimeGreen;
            if (score == 5) return Color.DarkGreen;
            return Color.Black;
        }

        public string getStrengthAsText()
        {
            if (score == 1) return "sehr schwach";
            if (score == 2) return "schwach";
            if (score == 3) return "mittel";
            if (score == 4) return "stark";
            if (score == 5) return "sehr stark";
            return "unbek. Stärke";
        }

        /// <summary>
        /// Example: "abc123" scores 2 (digit, lowercase); "Abc123!x" scores 5.
        /// </summary>
        public static PassScore CalcStrength(string password)
        {
            int score = 0;
            if (password.Contains("0") || password.Contains("1") || password.Contains("2") || password.Contains("3") || password.Contains("4") || password.Contains("5") || password.Contains("6") || password.Contains("7") || password.Contains("8") || password.Contains("9"))
                score += 1;
            // [A-Z] and [a-z] match only ASCII letters, so umlauts and ß count toward no
            // criterion.
            if (Regex.IsMatch(password, @"[A-Z]"))
                score += 1;
            if (Regex.IsMatch(password, @"[a-z]"))
                score += 1;
            if (Regex.IsMatch(password, @"[!""§$%&/()=?\*\-+_:;#<>]"))
                score += 1;
            if (password.Length >= 8)
                score += 1;

            return new PassScore(score);
        }
    }
}
