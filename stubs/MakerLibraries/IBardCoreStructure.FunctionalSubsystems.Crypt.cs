// Stand-in for the maker's encryption types (IBardCoreStructure.FunctionalSubsystems.Crypt).
using System;

namespace IBardCoreStructure.FunctionalSubsystems.Crypt
{
    public enum EncryptionType
    {
        None = 0,
        /// <summary>Encrypted with the user's own key.</summary>
        Ibard = 1,
        AES256 = 2,
        Aes256 = AES256
    }

    public static class CryptUtils
    {
        /// <summary>The display text of an encryption type.</summary>
        public static string TranslateEncryptionType(EncryptionType type)
        {
            return type == EncryptionType.AES256 ? "AES256" : type.ToString();
        }

        /// <summary>The display text of an encryption type given by name; other text is returned as it is.</summary>
        public static string TranslateEncryptionType(string type)
        {
            EncryptionType parsed;
            return Enum.TryParse(type, true, out parsed) ? TranslateEncryptionType(parsed) : type;
        }
    }
}
