namespace ErpEntityLibrary
{
    public partial class SettingsRibbonDesing { }
}
