using System.Globalization;
using System.Windows.Controls;

namespace IXVEVO.SCCM.DeviceGroup.ValidationRules
{
    public static class PasswordValidationRule
    {
        private const int MaxLength = 255;

        /// <summary>
        /// A password and its confirmation: valid when they are the same and not too long.
        /// </summary>
        public static ValidationResult Validate(string password, string confirm)
        {
            if (password != confirm)
                return new ValidationResult(false, "The passwords do not match.");
            return EmptyAllowValidate(password);
        }

        /// <summary>
        /// A single password: empty is valid, any other must not be too long.
        /// </summary>
        public static ValidationResult EmptyAllowValidate(string password)
        {
            if (password != null && password.Length > MaxLength)
                return new ValidationResult(false, string.Format(CultureInfo.CurrentCulture,
                    "The password must not be longer than {0} characters.", MaxLength));
            return ValidationResult.ValidResult;
        }
    }
}
