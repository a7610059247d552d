/*
 * Relation codes as plain int constants, so they compare directly with int fields; NOT_SELECTED is
 * -1, outside the positive codes.
 */
using System;

namespace QUANOLIO_RICH.Models.dao
{
    public static class AnnotationRelation
    {
        //Entspricht NOTIZTAG bzw. TODOKOMPONENTEN

        public const int NOT_SELECTED = -1;
        public const int TERMIN = 100;
        public const int TOP = 200;
        public const int FRAKTIONSTOP = 205;
        [Obsolete("Vorlagenanlage wird nicht mehr vom Webservice über Notizen mit Status KenntnisDokument zur Verfügung gestellt, sondern über /files")]
        public const int VORLAGE_OLD = 500; 
        /// <summary>
        /// Current code beside VORLAGE_OLD; referencing VORLAGE_OLD raises an Obsolete warning.
        /// </summary>
        public const int VORLAGE = 505;
        public const int BESCHLUSS = 600;
        public const int EINLADUNG = 700;
        public const int NIEDERSCHRIFT = 800;
        public const int ANLAGE = 900;
        public const int ITANLAGE = 905;
    }
}
