/*
 * Builds a fixed catalogue of document types as shared static instances, each pairing an
 * ETypDokumentu_HandloMag value with a display name, a numeric Typ_GT code and a KhNaDokumencie
 * value. The group methods return new lists of those same instances. The lookup methods search
 * only Wszystkie, so a type can be found only if Wszystkie adds it. Several types share one Typ_GT
 * code, so a lookup by code returns whichever of them Wszystkie lists first. MaPlatnosc and
 * ZnajdzTyp_erpLinker classify a type by its enum value through explicit branch chains.
 */
using erpLinker_EDI_XML;
using System.Collections.Generic;
using System.Linq;

namespace zensatia {

    public sealed class TypyDokumentow {

        public ETypDokumentu_HandloMag Typ { get; set; }
        public string Nazwa { get; set; } // przyjazna nazwa typu w wersji handlowej
        public int Typ_GT { get; set; } // wartość enuma w typie IDokument
        /// <summary>
        /// Brak is kept by an instance from the parameterless constructor, whose other properties
        /// stay at their type defaults (Nazwa null, Typ_GT 0).
        /// </summary>
        public EKhNaDokumencie KhNaDokumencie { get; set; } = EKhNaDokumencie.Brak;


        // TypyDokumentow
        public TypyDokumentow() { }

        /// <summary>
        /// A new type needs both a static field built with this constructor and an entry in
        /// Wszystkie before any lookup can return it.
        /// </summary>
        private TypyDokumentow(ETypDokumentu_HandloMag rozpoznawajWg, string nazwa, int typGT, EKhNaDokumencie khNaDokumencie) {
            Typ = rozpoznawajWg;
            Nazwa = nazwa;
            Typ_GT = typGT;
            KhNaDokumencie = khNaDokumencie;
        }


        // ToString
        public override string ToString() { return Nazwa; }


        // Wszystkie
        public static readonly TypyDokumentow FS = new TypyDokumentow(ETypDokumentu_HandloMag.FS, "(FS) Faktura VAT Sprzedaży", 2, EKhNaDokumencie.Kupujacy);
        public static readonly TypyDokumentow PA = new TypyDokumentow(ETypDokumentu_HandloMag.PA, "(PA) Paragon", 21, EKhNaDokumencie.Brak);
        public static readonly TypyDokumentow PAi = new TypyDokumentow(ETypDokumentu_HandloMag.PAi, "(PAi) Paragon imienny", 21, EKhNaDokumencie.Kupujacy);
        public static readonly TypyDokumentow ZK = new TypyDokumentow(ETypDokumentu_HandloMag.ZK, "(ZK) Zamówienie od klienta", 16, EKhNaDokumencie.Kupujacy);
        public static readonly TypyDokumentow WZ = new TypyDokumentow(ETypDokumentu_HandloMag.WZ, "(WZ) Wydanie zewnętrzne", 11, EKhNaDokumencie.Kupujacy);
        public static readonly TypyDokumentow WZv = new TypyDokumentow(ETypDokumentu_HandloMag.WZv, "(WZv) Wydanie zewnętrzne z VAT", 11, EKhNaDokumencie.Kupujacy);
        public static readonly TypyDokumentow PZ = new TypyDokumentow(ETypDokumentu_HandloMag.PZ, "(PZ) Przyjęcie zewnętrzne", 10, EKhNaDokumencie.Sprzedajacy);
        public static readonly TypyDokumentow PZv = new TypyDokumentow(ETypDokumentu_HandloMag.PZv, "(PZv) Przyjęcie zewnętrzne z VAT", 10, EKhNaDokumencie.Sprzedajacy);
        public static readonly TypyDokumentow FZ = new TypyDokumentow(ETypDokumentu_HandloMag.FZ, "(FZ) Faktura VAT Zakupu", 1, EKhNaDokumencie.Sprzedajacy);
        public static readonly TypyDokumentow PW = new TypyDokumentow(ETypDokumentu_HandloMag.PW, "(PW) Przychód wewnętrzny", 12, EKhNaDokumencie.Brak);
        public static readonly TypyDokumentow RW = new TypyDokumentow(ETypDokumentu_HandloMag.RW, "(RW) Rozchód wewnętrzny", 13, EKhNaDokumencie.Brak);
        public static readonly TypyDokumentow MM = new TypyDokumentow(ETypDokumentu_HandloMag.MM, "(MM) Przesunięcie MM", 9, EKhNaDokumencie.Brak);

        /// <summary>
        /// FSk, FZk and ZW belong to none of the group lists below, only to Wszystkie.
        /// </summary>
        public static readonly TypyDokumentow FSk = new TypyDokumentow(ETypDokumentu_HandloMag.FSk, "(FSk) Korekta Faktury Sprzedaży", 6, EKhNaDokumencie.Kupujacy);
        public static readonly TypyDokumentow FZk = new TypyDokumentow(ETypDokumentu_HandloMag.FZk, "(FZk) Korekta Faktury Zakupu", 5, EKhNaDokumencie.Sprzedajacy);
        /// <summary>
        /// Shares Typ_GT 1 with FZ, and FZ comes before RR in Wszystkie, so a lookup by code 1
        /// yields FZ, never RR.
        /// </summary>
        public static readonly TypyDokumentow RR = new TypyDokumentow(ETypDokumentu_HandloMag.RR, "(RR) Faktura RR", 1, EKhNaDokumencie.Sprzedajacy);
        public static readonly TypyDokumentow ZD = new TypyDokumentow(ETypDokumentu_HandloMag.ZD, "(ZD) Zlecenie Dostawy", 15, EKhNaDokumencie.Sprzedajacy);
        public static readonly TypyDokumentow ZW = new TypyDokumentow(ETypDokumentu_HandloMag.ZW, "(ZW) Zwrot ze sprzedaży detalicznej", 14, EKhNaDokumencie.Kupujacy);


        // Metody
        public static List<TypyDokumentow> Wszystkie() {
            // A new list is built on each call, so callers may change the list freely. Its items
            // are the shared static instances, though, so setting their properties affects every
            // user. This order decides which type wins when a lookup matches a shared Typ_GT.
            List<TypyDokumentow> r = new List<TypyDokumentow>();

            r.Add(FS);
            r.Add(PA);
            r.Add(PAi);
            r.Add(ZK);
            r.Add(FZ);
            r.Add(RR);
            r.Add(ZD);
            r.Add(WZ);
            r.Add(WZv);
            r.Add(PZ);
            r.Add(PZv);
            r.Add(PW);
            r.Add(RW);
            r.Add(MM);
            r.Add(FSk);
            r.Add(FZk);
            r.Add(ZW);

            return r;
        }

        /// <summary>
        /// FS, PA, PAi, ZK, FZ, RR and ZD only; corrections and ZW are left out.
        /// </summary>
        public static List<TypyDokumentow> Handlowe() {
            List<TypyDokumentow> r = new List<TypyDokumentow>();

            r.Add(FS);
            r.Add(PA);
            r.Add(PAi);
            r.Add(ZK);
            r.Add(FZ);
            r.Add(RR);
            r.Add(ZD);

            return r;
        }

        public static List<TypyDokumentow> Magazynowe() {
            List<TypyDokumentow> r = new List<TypyDokumentow>();

            r.Add(WZ);
            r.Add(WZv);
            r.Add(PZ);
            r.Add(PZv);
            r.Add(PW);
            r.Add(RW);
            r.Add(MM);

            return r;
        }

        /// <summary>
        /// A subset of Magazynowe: exactly its three types whose KhNaDokumencie is Brak.
        /// </summary>
        public static List<TypyDokumentow> Wewnetrzne() {
            List<TypyDokumentow> r = new List<TypyDokumentow>();

            r.Add(PW);
            r.Add(RW);
            r.Add(MM);

            return r;
        }

        /// <summary>
        /// FS, PA and PAi only; ZK, FSk and ZW also carry Kupujacy but are not included.
        /// </summary>
        public static List<TypyDokumentow> Sprzedazowe() {
            List<TypyDokumentow> r = new List<TypyDokumentow>();

            r.Add(FS);
            r.Add(PA);
            r.Add(PAi);

            return r;
        }

        /// <summary>
        /// The two types that share Typ_GT 1.
        /// </summary>
        public static List<TypyDokumentow> Zakupowe() {
            List<TypyDokumentow> r = new List<TypyDokumentow>();

            r.Add(FZ);
            r.Add(RR);

            return r;
        }

        public static TypyDokumentow ZnajdzTyp(int typGT) {
            // Returns null for an unknown code. Example: 21 returns PA, 11 returns WZ and 10
            // returns PZ, because each precedes its variant in Wszystkie.
            return Wszystkie().FirstOrDefault(x => x.Typ_GT == typGT);
        }

        public static int? ZnajdzTyp(ETypDokumentu_HandloMag enumTyp) {
            // Returns null for an enum value with no entry in Wszystkie, such as FP.
            return Wszystkie().FirstOrDefault(x => x.Typ == enumTyp)?.Typ_GT;
        }

        public static EDocumentType? ZnajdzTyp_erpLinker(int typGT) {
            // Uses the same first-match rule as ZnajdzTyp(int). Example: code 1 finds FZ and
            // returns InvoiceIncome, and code 21 finds PA and returns CashBill.
            TypyDokumentow typ = Wszystkie().FirstOrDefault(x => x.Typ_GT == typGT);

            if (typ != null) {
                if (typ.Typ == ETypDokumentu_HandloMag.FP) {
                    return EDocumentType.InvoiceForCashBill;
                } else if (typ.Typ == ETypDokumentu_HandloMag.FS) {
                    return EDocumentType.Invoice;
                } else if (typ.Typ == ETypDokumentu_HandloMag.FZ) {
                    return EDocumentType.InvoiceIncome;
                } else if (typ.Typ == ETypDokumentu_HandloMag.MM) {
                    return null;
                } else if (typ.Typ == ETypDokumentu_HandloMag.PA) {
                    return EDocumentType.CashBill;
                } else if (typ.Typ == ETypDokumentu_HandloMag.PAi) {
                    return EDocumentType.CashBill;
                } else if (typ.Typ == ETypDokumentu_HandloMag.PW) {
                    return null;
                } else if (typ.Typ == ETypDokumentu_HandloMag.PZ) {
                    return EDocumentType.ReceiptGoodsOrder;
                } else if (typ.Typ == ETypDokumentu_HandloMag.PZv) {
                    return EDocumentType.ReceiptGoodsOrder;
                } else if (typ.Typ == ETypDokumentu_HandloMag.RR) {
                    return null;
                } else if (typ.Typ == ETypDokumentu_HandloMag.RW) {
                    return null;
                } else if (typ.Typ == ETypDokumentu_HandloMag.WZ) {
                    return EDocumentType.IssueReleaseOrder;
                } else if (typ.Typ == ETypDokumentu_HandloMag.WZv) {
                    return EDocumentType.IssueReleaseOrder;
                } else if (typ.Typ == ETypDokumentu_HandloMag.ZD) {
                    return EDocumentType.PurchaseOrder;
                } else if (typ.Typ == ETypDokumentu_HandloMag.ZK) {
                    return EDocumentType.SalesOrder;
                }
            }

            // Reached for an unknown code and for FSk, FZk and ZW, which have no branch; they get
            // the same null as MM, PW, RR and RW.
            return null;
        }

        public static ETypDokumentu_HandloMag? ZnajdzTyp_PreEncje(int typGT) {
            // Code 21 returns PA, never PAi; an unknown code returns null.
            return Wszystkie().FirstOrDefault(x => x.Typ_GT == typGT)?.Typ;
        }


        // Pomocne
        public bool MaPlatnosc() {
            // Decides by Typ alone: true for FP, FS, FZ, PA, PAi, RR, ZD and ZK, false for MM, PW,
            // PZ, PZv, RW, WZ and WZv.
            if (Typ == ETypDokumentu_HandloMag.FP) {
                return true;
            } else if (Typ == ETypDokumentu_HandloMag.FS) {
                return true;
            } else if (Typ == ETypDokumentu_HandloMag.FZ) {
                return true;
            } else if (Typ == ETypDokumentu_HandloMag.MM) {
                return false;
            } else if (Typ == ETypDokumentu_HandloMag.PA) {
                return true;
            } else if (Typ == ETypDokumentu_HandloMag.PAi) {
                return true;
            } else if (Typ == ETypDokumentu_HandloMag.PW) {
                return false;
            } else if (Typ == ETypDokumentu_HandloMag.PZ) {
                return false;
            } else if (Typ == ETypDokumentu_HandloMag.PZv) {
                return false;
            } else if (Typ == ETypDokumentu_HandloMag.RR) {
                return true;
            } else if (Typ == ETypDokumentu_HandloMag.RW) {
                return false;
            } else if (Typ == ETypDokumentu_HandloMag.WZ) {
                return false;
            } else if (Typ == ETypDokumentu_HandloMag.WZv) {
                return false;
            } else if (Typ == ETypDokumentu_HandloMag.ZD) {
                return true;
            } else if (Typ == ETypDokumentu_HandloMag.ZK) {
                return true;
            }

            // Reached by FSk, FZk, ZW and any other value without a branch, so these count as
            // having no payment.
            return false;
        }
    }
}
