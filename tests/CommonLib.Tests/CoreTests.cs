using System.Drawing;
using De.BradeFen.CommonLib;
using De.BradeFen.CommonLib.Objects;
using Xunit;

namespace CommonLib.Tests
{
    public class CoreTests
    {
        [Fact]
        public void PassScore_rates_password_classes()
        {
            PassScore mittel = PassScore.CalcStrength("abc12345");
            Assert.Equal(3, mittel.Score);
            Assert.Equal("mittel", mittel.getStrengthAsText());
            Assert.Equal(Color.Orange, mittel.getStrengthAsColor());
            Assert.Equal(60, mittel.getBarPosition());

            PassScore stark = PassScore.CalcStrength("Abc!2345");
            Assert.Equal(5, stark.Score);
            Assert.Equal("sehr stark", stark.getStrengthAsText());
        }

        [Fact]
        public void AbrechnungsArt_maps_codes_to_sections()
        {
            Assert.Equal("§300", AbrechnungsArt.getShortBeschreibung("1"));
            Assert.Equal("§302", AbrechnungsArt.getShortBeschreibung("22"));
            Assert.Equal("§105", AbrechnungsArt.getShortBeschreibung("6"));
            Assert.Equal("", AbrechnungsArt.getShortBeschreibung(" "));
            Assert.Equal("Blutzuckermessung der Barmer", AbrechnungsArt.getDetailBeschreibung("13"));
        }

        [Fact]
        public void Demo_detects_demo_and_fair_pharmacies()
        {
            Assert.True(Demo.isDemoApoIKVorhanden("300000001,301234569"));
            Assert.False(Demo.isDemoApoIKVorhanden("300000001"));
            Assert.True(Demo.IsMesseApothekenIK(Demo.MESSE_APOTHEKEN_IK_302404843));
        }
    }
}
