/*
 * STAND-IN for the maker's translator of Sfera (Subiekt GT) errors (namespace GTHResultTlumacz).
 * Builds a person's description of the error: the messages through the inner exceptions,
 * with the HRESULT of a COMException.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace GTHResultTlumacz
{
    public static class SferaGTTlumaczBledow
    {
        public static string ZnajdzBlad(Exception ex, string produkt)
        {
            if (ex == null)
                return "";

            List<string> komunikaty = new List<string>();
            string kod = null;
            for (Exception biezacy = ex; biezacy != null; biezacy = biezacy.InnerException)
            {
                string komunikat = (biezacy.Message ?? "").Trim();
                if (komunikat != "" && !komunikaty.Contains(komunikat))
                    komunikaty.Add(komunikat);
                COMException com = biezacy as COMException;
                if (kod == null && com != null)
                    kod = "0x" + ((uint)com.ErrorCode).ToString("X8");
            }

            string opis = (string.IsNullOrWhiteSpace(produkt) ? "Subiekt GT" : produkt) + " zgłosił błąd";
            if (kod != null)
                opis += " (kod " + kod + ")";
            opis += ": " + string.Join(" → ", komunikaty);
            if (!opis.EndsWith("."))
                opis += ".";
            return opis;
        }
    }
}
