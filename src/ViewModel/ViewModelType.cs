namespace IXVEVO.SCCM.Setting.ViewModel
{
    /// <summary>
    /// Enum for 3 types of ViewModel
    /// </summary>
    public enum ViewModelType
    {
        SET_GENERAL,
        SET_EMAIL,
        SET_CREDENTIAL
    }


}
