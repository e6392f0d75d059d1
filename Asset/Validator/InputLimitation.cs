namespace IXVEVO.SCCM.Asset.Validator
{
    public static class InputLimitation
    {
        /// <summary>
        /// Matches any text that holds a character other than a digit; a box blocks such input.
        /// </summary>
        public const string NumberOnlyAllow = "[^0-9]";
    }
}
