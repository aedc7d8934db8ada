namespace ModernAndroidLauncher
{
    /// <summary>
    /// Permission request codes of the tray panels; each equals the PermissionsManager code that
    /// reopens its panel once granted.
    /// </summary>
    public enum TilePermission
    {
        GetTelephoneCarrierInformation = 103
    }
}
