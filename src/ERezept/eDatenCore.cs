/*
 * Holds placeholder strings that subclasses replace in resource SQL scripts: a table-name marker,
 * and a USE TMPDB line swapped for USE EREZEPT.
 */
using System.Data.SqlClient;
using De.BradeFen.CommonLib.Objects.ERezept.DTOs;
using De.BradeFen.CommonLib.Objects.ERezept.Entities;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects.ERezept
{
    public class EDatenCore
    {
        protected const string PLATZHALTER_USE_TMPDB = "USE TMPDB";
        protected const string PLATZHALTER_TABELLE = "###TMP###";
        protected const string USE_EREZEPT = "USE EREZEPT";
    }
}
