// Stand-in for the maker's Utils.Text: text rules such as the account password format.
using System.Linq;

namespace Utils.Text
{
    public static class RegularExpressions
    {
        /// <summary>A password has 8 to 64 characters, no white space, and at least one letter and one digit.</summary>
        public static bool IsPasswordCorrect(string password)
        {
            return password != null && password.Length >= 8 && password.Length <= 64
                && !password.Any(char.IsWhiteSpace) && password.Any(char.IsLetter) && password.Any(char.IsDigit);
        }
    }
}
