/*
 * Declares the ZenleZa COM interfaces and enums that the program calls as local types. [ComImport]
 * with [TypeIdentifier] makes the runtime treat each interface as the library's interface with the
 * same GUID, and each enum as the one named by the scope GUID and name in its attribute. The empty
 * _GTA, _Obiekt and _Kolekcja act only as bases. Baza leads to the ADODB.Connection that queries
 * run on. The managers' Wczytaj returns late-bound objects, and Towar.Ceny leads through TwCeny to
 * prices.
 */
namespace ZenleZa;

using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
/// Has no members, so nothing can be called through it. Baza, DanePodmiotu, both managers and
/// TwCena derive from it.
/// </summary>
[ComImport]
[Guid("023B7C21-0124-4C31-89A4-1866440DFBAD")]
[TypeIdentifier]
public interface _GTA
{
}

[ComImport]
[Guid("7D3A624B-EBB6-48C5-84FA-213C8B687DC5")]
[TypeIdentifier]
public interface _Obiekt
{
}

[ComImport]
[Guid("04402A3B-EA30-4A4D-9836-6C11B95839DE")]
[TypeIdentifier]
public interface _Kolekcja
{
}

[ComImport]
[Guid("8532BA72-1ECB-4396-B305-2D1C563CE7CE")]
[TypeIdentifier]
public interface _Lista
{
}

/// <summary>
/// Has no members here, so a reference of this type can only be held and passed on unless it is
/// cast or used as dynamic.
/// </summary>
[ComImport]
[Guid("6FBC413D-2B0C-4CF9-ADBA-447CD39CFBB5")]
[TypeIdentifier]
public interface Aplikacja
{
}

[ComImport]
[Guid("3FD78D4E-7474-47A7-AC97-A9E59D4AC2A9")]
[TypeIdentifier]
public interface Baza : _GTA
{
    /// <summary>
    /// Read-only. The company database comes back as ADODB.Connection, the type that Recordset.Open
    /// expects as ActiveConnection.
    /// </summary>
    [DispId(1)]
    ADODB.Connection Polaczenie { [DispId(1), MethodImpl(MethodImplOptions.InternalCall)] get; }
}

[ComImport]
[Guid("D3CA006F-AF5D-4193-B0A0-FF857873E216")]
[TypeIdentifier]
public interface DanePodmiotu : _GTA
{
    /// <summary>
    /// The default member (DispId 0), shown in C# as an indexer named Licencja with an int index.
    /// LiczbaLicencji gives how many there are.
    /// </summary>
    [IndexerName("Licencja")]
    [DispId(0)]
    LicenseInfo this[[In] int Index] { [return: MarshalAs(UnmanagedType.Interface)] [DispId(0), MethodImpl(MethodImplOptions.InternalCall)] get; }

    [DispId(112)]
    string NIP { [return: MarshalAs(UnmanagedType.BStr)] [DispId(112), MethodImpl(MethodImplOptions.InternalCall)] get; }

    [DispId(130)]
    int LiczbaLicencji { [DispId(130), MethodImpl(MethodImplOptions.InternalCall)] get; }
}

[ComImport]
[Guid("81795EED-11D4-456C-B398-E31FF72BCC51")]
[TypeIdentifier]
public interface KontrahenciManager : _GTA
{
    /// <summary>
    /// The identifier goes in as a VARIANT, so any boxed value compiles. The IDispatch result comes
    /// back as dynamic, so a misspelt member of it fails only at run time.
    /// </summary>
    [DispId(61437), MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.IDispatch)]
    dynamic Wczytaj([In][MarshalAs(UnmanagedType.Struct)] object Id);
}

[ComImport]
[Guid("83F1CDAB-5C58-4DAC-86DE-C1A90D1AA0BB")]
[TypeIdentifier]
public interface TowaryManager : _GTA
{
    [DispId(61437), MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.IDispatch)]
    dynamic Wczytaj([In][MarshalAs(UnmanagedType.Struct)] object Id);
}

[ComImport]
[Guid("AC4AD7F1-5678-4476-96DD-95D91C35F21C")]
[TypeIdentifier]
public interface Towar : _Obiekt
{
    /// <summary>
    /// Every Towar property except Ceny is a VARIANT typed dynamic, so callers convert values such
    /// as Nazwa or MasaNetto themselves.
    /// </summary>
    [DispId(0)]
    dynamic Identyfikator { [return: MarshalAs(UnmanagedType.Struct)] [DispId(0), MethodImpl(MethodImplOptions.InternalCall)] get; }

    [DispId(61435), MethodImpl(MethodImplOptions.InternalCall)]
    void Zamknij();

    [DispId(101)]
    dynamic Rodzaj { [return: MarshalAs(UnmanagedType.Struct)] [DispId(101), MethodImpl(MethodImplOptions.InternalCall)] get; }

    [DispId(102)]
    dynamic Symbol { [return: MarshalAs(UnmanagedType.Struct)] [DispId(102), MethodImpl(MethodImplOptions.InternalCall)] get; }

    [DispId(103)]
    dynamic Nazwa { [return: MarshalAs(UnmanagedType.Struct)] [DispId(103), MethodImpl(MethodImplOptions.InternalCall)] get; }

    [DispId(104)]
    dynamic Opis { [return: MarshalAs(UnmanagedType.Struct)] [DispId(104), MethodImpl(MethodImplOptions.InternalCall)] get; }

    [DispId(105)]
    dynamic PKWiU { [return: MarshalAs(UnmanagedType.Struct)] [DispId(105), MethodImpl(MethodImplOptions.InternalCall)] get; }

    [DispId(106)]
    dynamic SymbolUDostawcy { [return: MarshalAs(UnmanagedType.Struct)] [DispId(106), MethodImpl(MethodImplOptions.InternalCall)] get; }

    [DispId(107)]
    dynamic Uwagi { [return: MarshalAs(UnmanagedType.Struct)] [DispId(107), MethodImpl(MethodImplOptions.InternalCall)] get; }

    [DispId(108)]
    dynamic WWW { [return: MarshalAs(UnmanagedType.Struct)] [DispId(108), MethodImpl(MethodImplOptions.InternalCall)] get; }

    [DispId(110)]
    dynamic SprzedazJm { [return: MarshalAs(UnmanagedType.Struct)] [DispId(110), MethodImpl(MethodImplOptions.InternalCall)] get; }

    [DispId(111)]
    dynamic SprzedazVatId { [return: MarshalAs(UnmanagedType.Struct)] [DispId(111), MethodImpl(MethodImplOptions.InternalCall)] get; }

    [DispId(112)]
    dynamic CenaKartotekowa { [return: MarshalAs(UnmanagedType.Struct)] [DispId(112), MethodImpl(MethodImplOptions.InternalCall)] get; }

    /// <summary>
    /// Ceny is the only strongly typed member of Towar. It comes back as the TwCeny collection
    /// interface.
    /// </summary>
    [DispId(113)]
    TwCeny Ceny { [return: MarshalAs(UnmanagedType.Interface)] [DispId(113), MethodImpl(MethodImplOptions.InternalCall)] get; }

    [DispId(120)]
    dynamic MasaNetto { [return: MarshalAs(UnmanagedType.Struct)] [DispId(120), MethodImpl(MethodImplOptions.InternalCall)] get; }

    [DispId(121)]
    dynamic Szerokosc { [return: MarshalAs(UnmanagedType.Struct)] [DispId(121), MethodImpl(MethodImplOptions.InternalCall)] get; }

    [DispId(122)]
    dynamic Wysokosc { [return: MarshalAs(UnmanagedType.Struct)] [DispId(122), MethodImpl(MethodImplOptions.InternalCall)] get; }

    [DispId(123)]
    dynamic Glebokosc { [return: MarshalAs(UnmanagedType.Struct)] [DispId(123), MethodImpl(MethodImplOptions.InternalCall)] get; }
}

[ComImport]
[Guid("DDCD136D-1624-4D6B-914D-F509A541D59D")]
[TypeIdentifier]
public interface TwCeny : _Kolekcja
{
    /// <summary>
    /// The index is a VARIANT, so an int or another key type both compile. The element comes back
    /// as a plain object from IDispatch, not as TwCena.
    /// </summary>
    [IndexerName("Element")]
    [DispId(0)]
    object this[[In][MarshalAs(UnmanagedType.Struct)] object Index] { [return: MarshalAs(UnmanagedType.IDispatch)] [DispId(0), MethodImpl(MethodImplOptions.InternalCall)] get; }
}

[ComImport]
[Guid("83204747-5A5E-4A29-88BE-3CA9FEC3B7BB")]
[TypeIdentifier]
public interface TwCena : _GTA
{
    /// <summary>
    /// Netto and Brutto are VARIANTs typed dynamic, and the caller chooses the numeric type.
    /// </summary>
    [DispId(101)]
    dynamic Netto { [return: MarshalAs(UnmanagedType.Struct)] [DispId(101), MethodImpl(MethodImplOptions.InternalCall)] get; }

    [DispId(102)]
    dynamic Brutto { [return: MarshalAs(UnmanagedType.Struct)] [DispId(102), MethodImpl(MethodImplOptions.InternalCall)] get; }
}

/// <summary>
/// Deriving from IEnumerable lets foreach walk the COM collection through GetEnumerator.
/// LiczbaElementow gives the count without walking it.
/// </summary>
[ComImport]
[Guid("04D97E45-0650-4942-A74A-95330ED643C2")]
[TypeIdentifier]
public interface Iterator : IEnumerable
{
    [DispId(1)]
    int LiczbaElementow { [DispId(1), MethodImpl(MethodImplOptions.InternalCall)] get; }
}

/// <summary>
/// Each member's number is the value handed to COM. Only the listed members have names here.
/// </summary>
[TypeIdentifier("F1E91071-83CC-4766-90BA-E038B005ACE5", "ZenleZa.AutentykacjaEnum")]
public enum AutentykacjaEnum
{
    gtaAutentykacjaWindows = 0,
    gtaAutentykacjaMieszana = 1
}

[TypeIdentifier("F1E91071-83CC-4766-90BA-E038B005ACE5", "ZenleZa.TypPlikuEnum")]
public enum TypPlikuEnum
{
    gtaTypPlikuPDF = 0
}

[TypeIdentifier("F1E91071-83CC-4766-90BA-E038B005ACE5", "ZenleZa.FiltrOkresEnum")]
public enum FiltrOkresEnum
{
    gtaFiltrOkres7dni = 2
}

[TypeIdentifier("F1E91071-83CC-4766-90BA-E038B005ACE5", "ZenleZa.FiltrSuDokumentOpcjeEnum")]
public enum FiltrSuDokumentOpcjeEnum
{
    gtaFiltrSuDokumentOpcjeWszystkie = 0
}
