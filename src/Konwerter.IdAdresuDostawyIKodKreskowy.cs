/*
 * Looks up single values over subConn: the delivery address id of a document and the base barcode
 * of a product. Each method opens a client-side, static, read-only recordset, reads only the first
 * row, then closes it.
 */
using ADODB;

namespace zensatia
{
    public partial class Konwerter
    {
        /// <summary>
		/// Zwraca id hAdresu dostawy z konkretnego dokumentu
		/// </summary>
        private int PobierzIdhAdresuDostawy(int idDok)
        {
            // Stays -1 when no document row matches or the value cannot be cast to int, because
            // the catch swallows the cast failure.
            int idhAdresuDostawy = -1;
            Recordset rs = new RecordsetClass();
            string sSQL = @"SELECT dok_AdresDostawyAdreshId FROM dok__Dokument WHERE dok_Id = "+idDok.ToString();
            rs.CursorLocation = CursorLocationEnum.adUseClient;
            rs.Open(sSQL, subConn, CursorTypeEnum.adOpenStatic,
                    LockTypeEnum.adLockReadOnly, -1);
            // Runs at most once, since both paths break after the first row.
            while (!rs.EOF)
            {
                try
                {
                    idhAdresuDostawy = (int)(rs.Fields["dok_AdresDostawyAdreshId"].Value);
                    break;
                }
                catch {break; }
            }
            rs.Close();
            return idhAdresuDostawy;
        }

        private string PobierzPodstawowyKodKreskowy(int idTw)
        {
            string sSQL1 = @"SELECT tw_PodstKodKresk FROM tw__Towar WHERE tw_Id = "+idTw.ToString();
            // Returned unchanged when no product row matches the id.
            string towarKod = "";
            Recordset rsSQL1 = new RecordsetClass();
            rsSQL1.CursorLocation = CursorLocationEnum.adUseClient;
            rsSQL1.Open(sSQL1, subConn, CursorTypeEnum.adOpenStatic,
                       LockTypeEnum.adLockReadOnly, -1);
            while (!rsSQL1.EOF)
            {
                towarKod = rsSQL1.Fields["tw_PodstKodKresk"].Value?.ToString();
                break;
            }
            rsSQL1.Close();
            return towarKod;
        }
    }
}
