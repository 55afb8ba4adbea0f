using System;

namespace iBardWpfClient.Services.Lifecycle
{
    /// <summary>
    /// The service accepted the credentials, but the account has regulations that the user has not
    /// accepted yet; they are accepted on the page at RedirectionUrl.
    /// </summary>
    public class MissingArsRegulationsException : Exception
    {
        public MissingArsRegulationsException(string missedRegulations)
            : base(missedRegulations)
        {
            RedirectionUrl = missedRegulations;
        }

        public string RedirectionUrl { get; private set; }
    }
}
