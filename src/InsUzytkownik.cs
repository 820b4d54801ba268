/*
 * A small data holder that carries a user.
 */

namespace zensatia
{
	public class InsUzytkownik
	{
		public int Id { get; set; }

		public string Login { get; set; }

		public string Imie { get; set; }

		public string Nazwisko { get; set; }

		/// <summary>
		/// Surname comes first: Nazwisko "B" and Imie "A" give "B A".
		/// </summary>
		public string Nazwa => Nazwisko + " " + Imie;

		public string Haslo { get; set; }
	}
}
