/*
 * Sugestia dla producenta ze starszej wersji programu (Wizrad, „WYŚLIJ SUGESTIĘ”): to samo okno co
 * zgłoszenie błędu (ZglosBladForm), wysyłane jako sugestia.
 */
using ApiNexoDodatki;
using zensatia.Okna;

namespace zensatia
{
	public class ZglosSugestieForm : ZglosBladForm
	{
		public ZglosSugestieForm(string nip, DaneProgramu program, string tresc)
			: base(nip, program, tresc, ERodzajZgloszenia.Sugestia)
		{
		}
	}
}
