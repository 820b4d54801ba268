/*
 * Wzorzec wydruku Subiekta (wy_Wzorzec): identyfikator, nazwa i typ dokumentu, dla którego jest
 * przeznaczony. Listy wyboru obu programów pokazują go po nazwie.
 */
namespace zensatia
{
    public class WzorzecInfo
    {
        public int Id { get; set; }
        public string Nazwa { get; set; }
        public int Typ { get; set; }

        public override string ToString()
        {
            return Nazwa;
        }
    }
}
