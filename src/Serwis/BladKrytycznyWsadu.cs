using System;

namespace zensatia.Serwis
{
    /// <summary>
    /// Wyjątek sygnalizujący błąd KRYTYCZNY całego wsadu, a nie pojedynczego pliku.
    /// </summary>
    public class BladKrytycznyWsadu : Exception
    {
        public BladKrytycznyWsadu(string wiadomosc) : base(wiadomosc)
        {
        }

        public BladKrytycznyWsadu(string wiadomosc, Exception wewnetrzny) : base(wiadomosc, wewnetrzny)
        {
        }
    }
}
