using System.Collections.Generic;
using De.BradeFen.CommonLib.Objects;
using De.BradeFen.CommonLib.Objects.ApoAbgleich;
using De.BradeFen.CommonLib.Objects.Online.Ruecklaeufer;
using Xunit;

namespace CommonLib.Tests
{
    public class PrivatePublicOnlineKeyJobsTests
    {
        private const int IK_A = 301234561;
        private const int IK_B = 301234562;

        private static PrivatePublicOnlineKey Key(int apoIK, string apoName)
        {
            return new PrivatePublicOnlineKey(apoIK, 20240301, "AQID", "BAUG", apoName, "0000", 4);
        }

        [Fact]
        public void CheckRegistration_keeps_only_valid_registrations_for_keys_and_IKs()
        {
            PrivatePublicOnlineKey a = Key(IK_A, "Apotheke A");
            var check = new CheckRegistration();
            check.add(new Registration(a, true));
            check.add(new Registration(Key(IK_B, "Apotheke B")));

            Assert.Equal(new[] { IK_A }, check.getArrayOfApothekenIKs());
            Assert.Equal(new List<int> { IK_A, IK_B }, check.getListOfApothekenIKs());
            Assert.Same(a, check.getPrivatePublicOnlineKeyForApoIK(IK_A));
            Assert.Null(check.getPrivatePublicOnlineKeyForApoIK(IK_B));
            Assert.Equal(new List<PrivatePublicOnlineKey> { a }, check.getListOfRegistriertePrivatePublicOnlineKey());
        }

        [Fact]
        public void Ruecklaeufer_super_user_unlocks_exactly_the_pharmacies_with_a_key()
        {
            var daten = new RuecklaeuferDaten(null, null, null, null, null, null, 2403, true,
                new List<PrivatePublicOnlineKey> { Key(IK_A, "Apotheke A") }, true);

            Assert.True(daten.ManagementDaten.isFreigeschaltet(IK_A));
            Assert.False(daten.ManagementDaten.isFreigeschaltet(IK_B));
        }

        [Fact]
        public void Ruecklaeufer_key_alone_does_not_unlock_without_licence_data()
        {
            var daten = new RuecklaeuferDaten(null, null, null, null, null, null, 2403, true,
                new List<PrivatePublicOnlineKey> { Key(IK_A, "Apotheke A") }, false);

            Assert.False(daten.ManagementDaten.isFreigeschaltet(IK_A));
        }
    }
}
