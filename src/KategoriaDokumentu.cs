/*
 * A small data holder that carries a document category.
 */

namespace zensatia
{
	public class KategoriaDokumentu
	{
		public int ID { get; set; }

		public string Nazwa { get; set; }

		// Pozycja „(wszystkie)” listy kategorii (ZapytaniaSqlService.Pobierzkategorie)
		public bool CzyWszystkie => ID == -2;

		public KategoriaDokumentu()
		{
			// An ID of -1 marks that no category is chosen.
			ID = -1;
			Nazwa = "";
		}

		public KategoriaDokumentu(int id, string nazwa)
		{
			ID = id;
			Nazwa = nazwa;
		}
	}
}
