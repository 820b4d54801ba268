namespace zensatia
{
    /// <summary>Wyjątek: upłynął limit czasu oczekiwania serwera SMTP.</summary>
    public class BladTimeoutSmtp : System.Exception
    {
        public BladTimeoutSmtp(string wiadomosc, System.Exception wewnetrzny) : base(wiadomosc, wewnetrzny) { }
    }
}
