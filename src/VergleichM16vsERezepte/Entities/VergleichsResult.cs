/*
 * Wraps a StatistikDTO, a CockpitDTO and an aktuellerAbrechnungsmonat value, all passed to the
 * constructor. None of the three has a setter, so they stay fixed after construction.
 * aktuellerAbrechnungsmonat has no getter and appears only in ToString.
 */
using De.BradeFen.CommonLib.Objects.VergleichM16vsERezepte.DTOs;
using System;

namespace De.BradeFen.CommonLib.Objects.VergleichM16vsERezepte.Entities
{
    public class VergleichsResult
    {

        private StatistikDTO statistikDTO;
        private CockpitDTO cockpitDTO;
        private int aktuellerAbrechnungsmonat;


        public VergleichsResult(StatistikDTO statistikDTO, CockpitDTO cockpitDTO, int aktuellerAbrechnungsmonat)
        {
            this.statistikDTO = statistikDTO;
            this.cockpitDTO = cockpitDTO;
            this.aktuellerAbrechnungsmonat = aktuellerAbrechnungsmonat;
        }

        public StatistikDTO getStatistikDTO()
        {
            return this.statistikDTO;
        }

        public CockpitDTO getCockpitDTO()
        {
            return this.cockpitDTO;
        }

        public override String ToString()
        {
            // The null-conditional calls let ToString run even when either DTO was passed in as
            // null.
            return "VergleichsResult [statistikDTO=" + statistikDTO?.ToString() + ", cockpitDTO=" + cockpitDTO?.ToString() + ", aktuellerAbrechnungsmonat=" + aktuellerAbrechnungsmonat + "]";
        }
    }
}
