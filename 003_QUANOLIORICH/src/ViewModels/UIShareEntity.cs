using FontAwesome6;
using QUANOLIO_RICH.Models.dao;

namespace QUANOLIO_RICH.ViewModels
{
    /// <summary>
    /// One selectable entry in the share dialog. Exactly one of Koerperschaft, Gruppe or
    /// Systemgroup is set, depending on which constructor was used, and EntityType matches it.
    /// </summary>
    public class UIShareEntity
    {
        /// <summary>
        /// Typen von Freigabeobjekten 
        /// </summary>
        public enum Type
        {
            GROUP,
            KOERPERSCHAFT,
            SYSTEMGROUP,
        }

        /// <summary>
        /// Auswahlart für Freigabefenster
        /// </summary>
        private readonly SelectionMode selectionMode;

        /// <summary>
        /// Typ des Objekts
        /// </summary>
        public Type EntityType { get; private set; }

        /// <summary>
        /// Icon des Entitytyps
        /// </summary>
        public EFontAwesomeIcon Icon { get; private set; }

        /// <summary>
        /// Gibt an, das der Eintrag eine CheckBox zur Auswahl hat.
        /// </summary>
        public bool HasCheckBox
        {
            // HasCheckBox, HasRadioButton and HasNoSelection are mutually exclusive, because each
            // compares the single mode fixed in the constructor.
            get
            {
                return selectionMode == SelectionMode.CHECKBOX;
            }
        }
       
        /// <summary>
        /// Gibt an, das der Eintrag eine RadioButton zur Auswahl hat.
        /// </summary>
        public bool HasRadioButton 
        { 
            get
            {
                return selectionMode == SelectionMode.RADIOBUTTON;
            }
        }
       
        /// <summary>
        /// Gibt an, das der Eintrag keine Auswahlmöglichkeit hat.
        /// </summary>
       public bool HasNoSelection
        {
            get
            {
                return selectionMode == SelectionMode.NONE;
            }
        }

        /// <summary>
        /// Verweiß auf die Körperschaft
        /// </summary>
        public Koerperschaft? Koerperschaft { get; private set; }

        /// <summary>
        /// Verweiß auf die Gruppe
        /// </summary>
        public Gruppe? Gruppe { get; private set; }

        /// <summary>
        /// Verweiß auf die Systemgruppe
        /// </summary>
        public Systemgroup? Systemgroup { get; private set; }

        /// <summary>
        /// Gibt an, das dieses Element ausgewählt wurde. Bezieht sich auf die CheckBox
        /// </summary>
        public bool Selected { get; set; }

        /// <summary>
        /// Anzeigebezeichnung der Verbindung
        /// </summary>
        public string Description
        {
            get
            {
                // Falls back to an empty string when the referenced object is null, so a binding
                // never receives null.
                switch (EntityType)
                {
                    case Type.GROUP: return Gruppe?.Name ?? string.Empty;
                    case Type.SYSTEMGROUP: return Systemgroup?.Name ?? string.Empty;
                    case Type.KOERPERSCHAFT: return Koerperschaft?.GesamteBezeichnung ?? string.Empty;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Gibt an, das es sich um eine Systemgruppe handelt
        /// </summary>
        public bool IsSystemgroup
        {
            // This checks the reference rather than EntityType. Both agree because only the
            // Systemgroup constructor sets it.
            get { return Systemgroup != null; }
        }

        /// <summary>
        /// Gibt an, dass diese Verknüpfung noch Aktiv ist.
        /// Auch SystemGroups und Gruppen sind "aktiv"
        /// </summary>
        public bool Active
        {
            get
            {
                // Groups and system groups always count as active. Only a Koerperschaft can be
                // inactive, through its own Active flag.
                return Systemgroup != null || Gruppe != null || (Koerperschaft != null && Koerperschaft.Active);
            }
        }

        /// <summary>
        /// Constructor der Klasse
        /// </summary>
        public UIShareEntity(Koerperschaft koerperschaft, SelectionMode mode = SelectionMode.NONE)
        {
            Koerperschaft = koerperschaft;
            EntityType = Type.KOERPERSCHAFT;
            // Type id 5 gets the landmark icon, and every other body type gets the truck icon.
            if (koerperschaft.IdTypKoerperschaft == 5)
            {
                Icon = EFontAwesomeIcon.Solid_Landmark;
            }
            else
            {
                Icon = EFontAwesomeIcon.Solid_Truck;
            }
            selectionMode = mode;

        }

        /// <summary>
        /// Constructor der Klasse
        /// </summary>
        public UIShareEntity(Gruppe gruppe, SelectionMode mode = SelectionMode.NONE)
        {
            Gruppe = gruppe;
            EntityType = Type.GROUP;
            Icon = EFontAwesomeIcon.Solid_UsersRectangle;
            selectionMode = mode;
        }

        /// <summary>
        /// Constructor der Klasse
        /// </summary>
        public UIShareEntity(Systemgroup systemgroup, SelectionMode mode = SelectionMode.NONE)
        {
            Systemgroup = systemgroup;
            EntityType = Type.SYSTEMGROUP;
            Icon = EFontAwesomeIcon.Solid_Anchor;
            selectionMode = mode;
        }
    }
}
