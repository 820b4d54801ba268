/*
 * Forma płatności z Subiekta (sl_FormaPlatnosci): identyfikator, nazwa, termin w dniach i typ.
 */
namespace zensatia
{
    public class FormaPlatnosci
    {
        public int ID { get; set; }
        public string Nazwa { get; set; }
        public int Termin { get; set; }
        public int Typ { get; set; }

        public FormaPlatnosci(int ID, string Nazwa, int Termin, int Typ)
        {
            this.ID = ID;
            this.Nazwa = Nazwa;
            this.Termin = Termin;
            this.Typ = Typ;
        }
    }
}
