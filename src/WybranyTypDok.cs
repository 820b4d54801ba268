/*
 * Typ dokumentu wybrany do wysyłki w starszym oknie; okno trzyma tylko (pustą) listę takich pozycji.
 */
namespace zensatia
{
    public class WybranyTypDok
    {
    }
}
