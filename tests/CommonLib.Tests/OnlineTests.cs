using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using De.BradeFen.CommonLib.Objects.Online.Recherche;
using Xunit;

namespace CommonLib.Tests
{
    public class OnlineTests
    {
        [Fact]
        public void AKPStatus_allows_reversal_only_in_current_month_of_sub_client()
        {
            string xml = "<Abrechnungsmonat><jjmm>2403</jjmm><zustand><zustandId>101</zustandId></zustand>"
                + "<mandantbereich>2</mandantbereich></Abrechnungsmonat>";
            var monat = (Abrechnungsmonat)new XmlSerializer(typeof(Abrechnungsmonat)).Deserialize(new StringReader(xml));
            var status = new AKPStatus(new List<Abrechnungsmonat> { monat },
                new List<ApoIkSubMandant> { new ApoIkSubMandant { apoIK = 301234561, subMandant = "NRW" } });

            Assert.True(status.isRueckforderungVonRZMoeglich(301234561, 2403));
            Assert.False(status.isRueckforderungVonRZMoeglich(301234561, 2402));
            Assert.False(status.isRueckforderungVonRZMoeglich(309999999, 2403));
        }
    }
}
