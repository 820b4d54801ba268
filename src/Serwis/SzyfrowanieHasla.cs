using System;
using System.Security.Cryptography;
using System.Text;

namespace zensatia.Serwis
{
    /// <summary>
    /// Szyfrowanie/odszyfrowanie haseł przez DPAPI (System.Security.Cryptography.ProtectedData).
    /// Hasło jest szyfrowane kluczem bieżącego użytkownika Windows - ten sam użytkownik odczyta je z powrotem,
    /// inny użytkownik nie.
    /// </summary>
    public static class SzyfrowanieHasla
    {
        private static readonly byte[] _entropia = Encoding.UTF8.GetBytes("WysylanieDokumentowGtZenrilorSalt");

        /// <summary>
        /// Zaszyfrowuje hasło do postaci tekstowej (Base64).
        /// </summary>
        public static string Zaszyfruj(string jawne)
        {
            if (string.IsNullOrEmpty(jawne))
            {
                return "";
            }
            try
            {
                byte[] bajty = Encoding.UTF8.GetBytes(jawne);
                byte[] zaszyfrowane = ProtectedData.Protect(bajty, _entropia, DataProtectionScope.CurrentUser);
                return Convert.ToBase64String(zaszyfrowane);
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Odszyfrowuje hasło. Jak nie da się odszyfrować (np. inny użytkownik) - zwraca "".
        /// </summary>
        public static string Odszyfruj(string zaszyfrowaneBase64)
        {
            if (string.IsNullOrEmpty(zaszyfrowaneBase64))
            {
                return "";
            }
            try
            {
                byte[] zaszyfrowane = Convert.FromBase64String(zaszyfrowaneBase64);
                byte[] jawne = ProtectedData.Unprotect(zaszyfrowane, _entropia, DataProtectionScope.CurrentUser);
                return Encoding.UTF8.GetString(jawne);
            }
            catch
            {
                // hasła nie da się odszyfrować na tym koncie - zachowujemy się jak pusta konfiguracja
                return "";
            }
        }

        /// <summary>
        /// Sprawdza, czy zaszyfrowane hasło da się odszyfrować na bieżącym koncie.
        /// Puste hasło zawsze daje true.
        /// </summary>
        public static bool CzyMoznaOdszyfrowac(string zaszyfrowaneBase64)
        {
            if (string.IsNullOrEmpty(zaszyfrowaneBase64))
            {
                return true; // brak hasła - nie ma czego odszyfrowywać
            }
            try
            {
                byte[] zaszyfrowane = Convert.FromBase64String(zaszyfrowaneBase64);
                ProtectedData.Unprotect(zaszyfrowane, _entropia, DataProtectionScope.CurrentUser);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
