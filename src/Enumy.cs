/*
 * Declares three enums: the contractor's role on a document, document types with fixed numeric
 * values, and the kind of a log message.
 */
namespace zensatia
{

    #region Enumy

    /// <summary>
    /// In the erpLinker export, Brak leaves both seller and buyer empty.
    /// </summary>
    public enum EKhNaDokumencie
    {
        Kupujacy = 0,
        Sprzedajacy = 1,
        Brak = 2
    }

    public enum ETypDokumentu_HandloMag
    {
        FS = 0,
        PA = 1,
        PAi = 2,
        ZK = 3,
        WZ = 4,
        WZv = 5,
        PZ = 6,
        PZv = 7,
        FZ = 8,
        PW = 9,
        RW = 10,
        MM = 11,
        FSk = 12,
        FZk = 13,
        RR = 14,
        ZD = 15,
        FP = 16,
        ZW = 17
    }

    public enum ERodzajInfo
    {
        Blad,
        Ostrzezenie,
        Sukces,
        Naglowek,
        Zwykly
    }

    #endregion Enumy
}
