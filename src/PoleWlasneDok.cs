/*
 * Describes custom fields defined on Subiekt GT sales document object types and finds which
 * enabled document groups lack the Data field A_DataWysylki. Negative object type constants are
 * reached from document type and subtype pairs through TypObiektuZTypuDokumentu and are turned
 * into full names or short codes for display. TypyObiektowBezZnacznika builds the candidate types
 * from four group flags and drops those that have a matching Data field; NazwyObiektowBezZnacznika
 * turns that result into names. Instance properties hold one field definition and derive its list
 * label, its type description and its marker text.
 */
namespace zensatia
{
    /// <summary>
    /// Definicja pola własnego na obiekcie sprzedażowym.
    /// </summary>
    public class PoleWlasneDok
    {
        /// <summary>Faktura VAT sprzedaży.</summary>
        public const int TYP_OBIEKTU_FS   = -2;

        /// <summary>Faktura VAT sprzedaży detaliczna.</summary>
        public const int TYP_OBIEKTU_FSD  = -32;

        /// <summary>Faktura VAT sprzedaży zbiorcza.</summary>
        public const int TYP_OBIEKTU_FSZ  = -33;

        /// <summary>Faktura VAT sprzedaży zaliczkowa.</summary>
        public const int TYP_OBIEKTU_FSZAL = -34;

        /// <summary>Paragon imienny.</summary>
        public const int TYP_OBIEKTU_PAI  = -16;

        /// <summary>Korekta faktury VAT sprzedaży.</summary>
        public const int TYP_OBIEKTU_KFS  = -26;

        /// <summary>Korekta faktury VAT sprzedaży do nieistniejącego.</summary>
        public const int TYP_OBIEKTU_KFSN = -37;

        /// <summary>Zwrot ze sprzedaży detalicznej.</summary>
        public const int TYP_OBIEKTU_ZW   = -31;

        /// <summary>Zwrot ze sprzedaży detalicznej do nieistniejącego.</summary>
        public const int TYP_OBIEKTU_ZWN  = -46;

        /// <summary>
        /// These values are what the Typ property holds; OpisTypu translates them, and only
        /// TYP_DATA takes part in the marker check.
        /// </summary>
        public const int TYP_DATA    = 1;
        public const int TYP_LICZBA  = 2;
        public const int TYP_TEKST   = 3;
        public const int TYP_KWOTA   = 4;
        public const int TYP_SLOWNIK = 5;
        public const int TYP_SQL     = 6;
        public const int TYP_FLAGA   = 7;

        /// <summary>
        /// All nine object type constants, in the same order as the topic groups are added in
        /// TypyObiektowBezZnacznika.
        /// </summary>
        public static readonly int[] TypyObiektowWysylane = { TYP_OBIEKTU_FS, TYP_OBIEKTU_FSD, TYP_OBIEKTU_FSZ, TYP_OBIEKTU_FSZAL, TYP_OBIEKTU_PAI, TYP_OBIEKTU_KFS, TYP_OBIEKTU_KFSN, TYP_OBIEKTU_ZW, TYP_OBIEKTU_ZWN };

        /// <summary>Nazwa pola daty oznaczającego wysłanie dokumentu.</summary>
        public const string POLE_ZNACZNIKA_WYSYLKI = "A_DataWysylki";

        /// <summary>Pełne nazwy obiektów sprzedażowych z włączonych tematów, które
        /// <b>nie mają</b> zadeklarowanego pola własnego typu data <c>A_DataWysylki</c>.
        /// <para>
        /// Parametry włączają tematy:
        /// <list type="bullet">
        /// <item>fs — faktury sprzedaży (FS, FSd, FSz, FSzal),</item>
        /// <item>pai — paragony imienne,</item>
        /// <item>kfs — korekty faktur sprzedaży (KFS, KFSn),</item>
        /// <item>zw — zwroty ze sprzedaży detalicznej (ZW, ZWn).</item>
        /// </list></para></summary>
        public static System.Collections.Generic.List<string> NazwyObiektowBezZnacznika(
            System.Collections.Generic.IEnumerable<PoleWlasneDok> definicje,
            bool fs, bool pai, bool kfs, bool zw)
        {
            var nazwy = new System.Collections.Generic.List<string>();
            // Types without a known name fall back to their number as text, because
            // NazwaObiektuSubiekta returns null for them.
            foreach (int typ in TypyObiektowBezZnacznika(definicje, fs, pai, kfs, zw))
                nazwy.Add(NazwaObiektuSubiekta(typ) ?? typ.ToString());
            return nazwy;
        }

        /// <summary>Jak <see cref="NazwyObiektowBezZnacznika"/>, ale zwraca typy obiektów
        /// (np. <see cref="TYP_OBIEKTU_FSZ"/>), nie nazwy.</summary>
        public static System.Collections.Generic.List<int> TypyObiektowBezZnacznika(
            System.Collections.Generic.IEnumerable<PoleWlasneDok> definicje,
            bool fs, bool pai, bool kfs, bool zw)
        {
            // Result order follows the groups fs, pai, kfs, zw; with all four flags false the list
            // is empty whatever the definitions hold.
            var wszystkie = new System.Collections.Generic.List<int>();
            if (fs) { wszystkie.AddRange(new[] { TYP_OBIEKTU_FS, TYP_OBIEKTU_FSD, TYP_OBIEKTU_FSZ, TYP_OBIEKTU_FSZAL }); }
            if (pai) { wszystkie.Add(TYP_OBIEKTU_PAI); }
            if (kfs) { wszystkie.AddRange(new[] { TYP_OBIEKTU_KFS, TYP_OBIEKTU_KFSN }); }
            if (zw) { wszystkie.AddRange(new[] { TYP_OBIEKTU_ZW, TYP_OBIEKTU_ZWN }); }

            // A definition marks its object type only when it is of type Data and named
            // A_DataWysylki in any letter case; the same name with type Tekst does not count.
            var zZnacznikiem = new System.Collections.Generic.HashSet<int>();
            foreach (var p in definicje)
                if (p.Typ == PoleWlasneDok.TYP_DATA
                    && string.Equals(p.Nazwa, PoleWlasneDok.POLE_ZNACZNIKA_WYSYLKI,
                                     System.StringComparison.OrdinalIgnoreCase))
                    zZnacznikiem.Add(p.TypObiektu);

            // Example: fs and pai set, definitions marking only -2 give [-32, -33, -34, -16];
            // definitions for groups not enabled are never looked at.
            var bez = new System.Collections.Generic.List<int>();
            foreach (int typ in wszystkie)
                if (!zZnacznikiem.Contains(typ)) bez.Add(typ);
            return bez;
        }

        /// <summary>Mapuje typ i podtyp dokumentu na
        /// stałą <c>TYP_OBIEKTU_*</c> używaną przez definicje pól własnych (0 — brak).</summary>
        public static int TypObiektuZTypuDokumentu(int dokTyp, int dokPodtyp)
        {
            if (dokTyp == TypyDokumentow.FS.Typ_GT)
            {
                // Subtypes 3, 4 and 5 all map to the advance invoice, e.g. FS with subtype 4 gives
                // -34; any subtype outside 0–5 gives 0.
                switch (dokPodtyp)
                {
                    case 0:           return TYP_OBIEKTU_FS;
                    case 1:           return TYP_OBIEKTU_FSD;
                    case 2:           return TYP_OBIEKTU_FSZ;
                    case 3: case 4:
                    case 5:           return TYP_OBIEKTU_FSZAL;
                    default:          return 0;
                }
            }
            // A receipt maps only with subtype 2; other subtypes fall through to 0.
            if (dokTyp == TypyDokumentow.PAi.Typ_GT && dokPodtyp == 2)
                return TYP_OBIEKTU_PAI;
            // Subtype 1 selects the variant for a nonexistent document; every other subtype, 0
            // included, gives the plain correction, and the same split applies to returns below.
            if (dokTyp == TypyDokumentow.FSk.Typ_GT)
                return dokPodtyp == 1 ? TYP_OBIEKTU_KFSN : TYP_OBIEKTU_KFS;
            if (dokTyp == TypyDokumentow.ZW.Typ_GT)
                return dokPodtyp == 1 ? TYP_OBIEKTU_ZWN  : TYP_OBIEKTU_ZW;
            // 0 is not one of the constants, so SkrotObiektu shows it as "0" and
            // NazwaObiektuSubiekta returns null.
            return 0;
        }

        /// <summary>
        /// Returns null for any value that is not one of the nine object type constants.
        /// </summary>
        public static string NazwaObiektuSubiekta(int typObiektu)
        {
            switch (typObiektu)
            {
                case TYP_OBIEKTU_FS:    return "Faktura VAT sprzedaży";
                case TYP_OBIEKTU_FSD:   return "Faktura VAT sprzedaży detaliczna";
                case TYP_OBIEKTU_FSZ:   return "Faktura VAT sprzedaży zbiorcza";
                case TYP_OBIEKTU_FSZAL: return "Faktura VAT sprzedaży zaliczkowa";
                case TYP_OBIEKTU_PAI:   return "Paragon imienny";
                case TYP_OBIEKTU_KFS:   return "Korekta faktury VAT sprzedaży";
                case TYP_OBIEKTU_KFSN:  return "Korekta faktury VAT sprzedaży do nieistniejącego";
                case TYP_OBIEKTU_ZW:    return "Zwrot ze sprzedaży detalicznej";
                case TYP_OBIEKTU_ZWN:   return "Zwrot ze sprzedaży detalicznej do nieistniejącego";
                default:                return null;
            }
        }

        /// <summary>
        /// TypObiektu holds a TYP_OBIEKTU_* value and Typ a TYP_* value; both are read by the
        /// derived display properties below.
        /// </summary>
        public int    Id          { get; set; }
        public int    TypObiektu  { get; set; }
        public string Nazwa       { get; set; }
        public string Pole        { get; set; }
        public int    Typ         { get; set; }
        public int    IdSlownika  { get; set; }
        public string Select      { get; set; }

        /// <summary>
        /// An unknown object type shows as its number, e.g. 0 gives "0".
        /// </summary>
        public string NazwaTypuDok { get { return SkrotObiektu(TypObiektu); } }

        public static string SkrotObiektu(int typObiektu)
        {
            switch (typObiektu)
            {
                case TYP_OBIEKTU_FS:    return "FS";
                case TYP_OBIEKTU_FSD:   return "FSd";
                case TYP_OBIEKTU_FSZ:   return "FSz";
                case TYP_OBIEKTU_FSZAL: return "FSzal";
                case TYP_OBIEKTU_PAI:   return "PAi";
                case TYP_OBIEKTU_KFS:   return "KFS";
                case TYP_OBIEKTU_KFSN:  return "KFSn";
                case TYP_OBIEKTU_ZW:    return "ZW";
                case TYP_OBIEKTU_ZWN:   return "ZWn";
                default:                return typObiektu.ToString();
            }
        }

        public string OpisTypu
        {
            get
            {
                switch (Typ)
                {
                    case TYP_DATA:   return "Data";
                    case TYP_LICZBA: return "Liczba";
                    case TYP_TEKST:  return "Tekst";
                    case TYP_KWOTA:  return "Kwota";
                    case TYP_SLOWNIK:return "Słownik";
                    case TYP_SQL:    return "SQL";
                    case TYP_FLAGA:  return "Flaga";
                    // Any value outside 1–7, e.g. 0 or 8, is described as "Inny".
                    default:         return "Inny";
                }
            }
        }

        /// <summary>Znacznik adresujący pole.</summary>
        public string Znacznik => "<<PW:" + Nazwa + ">>";

        /// <summary>Etykieta wyświetlana na liście (np. "A_DataWysylki (FS, Data)").</summary>
        public string Etykieta => Nazwa + " (" + NazwaTypuDok + ", " + OpisTypu + ")";
    }
}
