// ZAŚLEPKA (STAND-IN) za okno listy dokumentów Subiekta GT w Sferze, nie jego odtworzenie: zwykłe okno
// WinForms z dokumentami bieżącego magazynu (Subiekt.MagazynId) z wybranego okresu do zaznaczenia.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ZenleZa
{
    public class SuDokumentyListaGt : SuDokumentyLista
    {
        private readonly SubiektGt sub;
        private DateTime? od, doDnia;
        private FiltrOkresEnum filtrOkres;
        private List<int> zaznaczone = new List<int>();

        internal SuDokumentyListaGt(SubiektGt sub)
        {
            this.sub = sub;
        }

        public bool MultiSelekcja { get; set; }
        /// <summary>
        /// The stored value is never read in this stub, so Wyswietl does not filter by document
        /// type, unlike Sfera, where these options narrow the list.
        /// </summary>
        public FiltrSuDokumentOpcjeEnum FiltrTypOpcje { get; set; }

        public FiltrOkresEnum FiltrOkres
        {
            get => filtrOkres;
            // The chosen value is ignored by this stub: any assignment sets the range to the last
            // seven days with no upper bound, unlike Sfera, where the value picks the period.
            set
            {
                filtrOkres = value;
                od = DateTime.Today.AddDays(-7);
                doDnia = null;
            }
        }

        public void FiltrOkresUstawDowolnyMiesiac(DateTime okresMiesiac)
        {
            od = new DateTime(okresMiesiac.Year, okresMiesiac.Month, 1);
            doDnia = od.Value.AddMonths(1);
        }

        public void Wyswietl()
        {
            var dokumenty = Dane.Wiersze(sub.Sql,
                @"SELECT dok_Id, dok_NrPelny, dok_DataWyst, dok_WartBrutto FROM dok__Dokument
                  WHERE (@p0 IS NULL OR dok_MagId = @p0) AND (@p1 IS NULL OR dok_DataWyst >= @p1) AND (@p2 IS NULL OR dok_DataWyst < @p2)
                  ORDER BY dok_DataWyst, dok_Id", sub.MagazynId, od, doDnia);

            using (var okno = new Form { Text = "Dokumenty", Width = 520, Height = 420, StartPosition = FormStartPosition.CenterScreen })
            {
                var lista = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true };
                foreach (var d in dokumenty)
                    lista.Items.Add(d["dok_NrPelny"] + "    " + (d["dok_DataWyst"] as DateTime?)?.ToString("yyyy-MM-dd") + "    " + d["dok_WartBrutto"]);
                // Bez multiselekcji można zaznaczyć tylko jeden dokument.
                lista.ItemCheck += (s, e) =>
                {
                    if (!MultiSelekcja && e.NewValue == CheckState.Checked)
                        foreach (int i in lista.CheckedIndices)
                            if (i != e.Index) lista.SetItemChecked(i, false);
                };
                var przyciski = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
                var anuluj = new Button { Text = "Anuluj", DialogResult = DialogResult.Cancel };
                var ok = new Button { Text = "Wybierz", DialogResult = DialogResult.OK };
                przyciski.Controls.Add(anuluj);
                przyciski.Controls.Add(ok);
                okno.Controls.Add(lista);
                okno.Controls.Add(przyciski);
                okno.AcceptButton = ok;
                okno.CancelButton = anuluj;

                zaznaczone = new List<int>();
                if (okno.ShowDialog() == DialogResult.OK)
                    foreach (int i in lista.CheckedIndices)
                        zaznaczone.Add((int)dokumenty[i]["dok_Id"]);
            }
        }

        public Iterator ZaznaczoneId() => new IteratorGt(zaznaczone);
    }

    public class IteratorGt : Iterator
    {
        private readonly List<int> elementy;

        internal IteratorGt(List<int> elementy)
        {
            this.elementy = elementy;
        }

        public int LiczbaElementow => elementy.Count;
        public IEnumerator GetEnumerator() => elementy.GetEnumerator();
    }
}
