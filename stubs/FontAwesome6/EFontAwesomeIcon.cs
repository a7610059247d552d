// Stand-in for the FontAwesome6 WPF icon library (not the maker's code): the icon enum with
// only the values this project uses, plus None (ImageAwesome's default: no icon).
namespace FontAwesome6
{
    public enum EFontAwesomeIcon
    {
        None,
        Regular_Building,
        Regular_People_Group,
        Regular_User,
        Solid_Anchor,
        Solid_Bars,
        Solid_Building,
        Solid_Comments,
        Solid_File,
        Solid_FileExcel,
        Solid_FileImage,
        Solid_FilePdf,
        Solid_FilePowerpoint,
        Solid_FileWord,
        Solid_Folder,
        Solid_Handshake,
        Solid_Landmark,
        Solid_LocationDot,
        Solid_PeopleGroup,
        Solid_Scroll,
        Solid_Table,
        Solid_Truck,
        Solid_Users,
        Solid_UsersRectangle,
        Solid_UsersSlash,
    }
}
