/*
 * Declares three COM interfaces through which managed code calls an unmanaged COM component. No
 * member has a body: the runtime turns each call into a COM call identified by the member's
 * DispId. SuDokumentyManager is the entry point. Its Wybierz returns a SuDokumentyLista, and its
 * Wczytaj takes an identifier packed as a VARIANT and returns a late-bound IDispatch object. The
 * list holds selection and filter settings and returns chosen identifiers as an Iterator, while
 * SuDokument exposes many VARIANT-typed properties, a typed Pozycje collection and two
 * print-to-file calls.
 */
namespace ZenleZa;

using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
/// ComImport with this Guid makes the runtime QueryInterface the COM object for this interface ID
/// rather than expect a managed implementation. TypeIdentifier lets the type be treated as
/// equivalent to any other interop type carrying the same Guid, so instances can pass between
/// assemblies that each embed their own copy. Changing the Guid changes which interface every
/// caller requests.
/// </summary>
[ComImport]
[Guid("B87D03F2-9801-483C-AF9E-B00C2532226E")]
[TypeIdentifier]
public interface SuDokument : _Obiekt
{
    /// <summary>
    /// DispId 0 is the COM default member, so a late-bound caller that asks for the object's value
    /// without naming a member gets this property. It is get-only and comes back as a VARIANT whose
    /// managed type is known only at runtime.
    /// </summary>
    [DispId(0)]
    dynamic Identyfikator { [return: MarshalAs(UnmanagedType.Struct)] [DispId(0), MethodImpl(MethodImplOptions.InternalCall)] get; }

    /// <summary>
    /// Declared without PreserveSig, so a failure HRESULT from the COM side surfaces as an
    /// exception at the call site instead of a return code.
    /// </summary>
    [DispId(61435), MethodImpl(MethodImplOptions.InternalCall)]
    void Zamknij();

    /// <summary>
    /// Unlike the surrounding members, this returns a typed interface pointer, so calls on the
    /// result bind at compile time against SuPozycje rather than through dynamic.
    /// </summary>
    [DispId(101)]
    SuPozycje Pozycje { [return: MarshalAs(UnmanagedType.Interface)] [DispId(101), MethodImpl(MethodImplOptions.InternalCall)] get; }

    /// <summary>
    /// Read-write VARIANT property. The getter marshals the returned VARIANT into a managed object,
    /// and the setter, marked In, only sends the value to the COM side and reads nothing back.
    /// Every dynamic read-write property below follows the same pattern.
    /// </summary>
    [DispId(103)]
    dynamic Numer
    {
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(103), MethodImpl(MethodImplOptions.InternalCall)]
        get;
        [param: In]
        [param: MarshalAs(UnmanagedType.Struct)]
        [DispId(103), MethodImpl(MethodImplOptions.InternalCall)]
        set;
    }

    /// <summary>
    /// Get-only here, so assigning it from C# fails at compile time, while Numer above can be both
    /// read and written.
    /// </summary>
    [DispId(105)]
    dynamic NumerPelny { [return: MarshalAs(UnmanagedType.Struct)] [DispId(105), MethodImpl(MethodImplOptions.InternalCall)] get; }

    [DispId(106)]
    dynamic NumerOryginalny
    {
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(106), MethodImpl(MethodImplOptions.InternalCall)]
        get;
        [param: In]
        [param: MarshalAs(UnmanagedType.Struct)]
        [DispId(106), MethodImpl(MethodImplOptions.InternalCall)]
        set;
    }

    [DispId(108)]
    dynamic DoDokumentuNumerPelny
    {
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(108), MethodImpl(MethodImplOptions.InternalCall)]
        get;
        [param: In]
        [param: MarshalAs(UnmanagedType.Struct)]
        [DispId(108), MethodImpl(MethodImplOptions.InternalCall)]
        set;
    }

    [DispId(111)]
    dynamic DataWystawienia
    {
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(111), MethodImpl(MethodImplOptions.InternalCall)]
        get;
        [param: In]
        [param: MarshalAs(UnmanagedType.Struct)]
        [DispId(111), MethodImpl(MethodImplOptions.InternalCall)]
        set;
    }

    [DispId(113)]
    dynamic DataMagazynowa
    {
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(113), MethodImpl(MethodImplOptions.InternalCall)]
        get;
        [param: In]
        [param: MarshalAs(UnmanagedType.Struct)]
        [DispId(113), MethodImpl(MethodImplOptions.InternalCall)]
        set;
    }

    [DispId(117)]
    dynamic KontrahentId
    {
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(117), MethodImpl(MethodImplOptions.InternalCall)]
        get;
        [param: In]
        [param: MarshalAs(UnmanagedType.Struct)]
        [DispId(117), MethodImpl(MethodImplOptions.InternalCall)]
        set;
    }

    [DispId(119)]
    dynamic LiczonyOdCenNetto
    {
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(119), MethodImpl(MethodImplOptions.InternalCall)]
        get;
        [param: In]
        [param: MarshalAs(UnmanagedType.Struct)]
        [DispId(119), MethodImpl(MethodImplOptions.InternalCall)]
        set;
    }

    [DispId(121)]
    dynamic WalutaSymbol
    {
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(121), MethodImpl(MethodImplOptions.InternalCall)]
        get;
        [param: In]
        [param: MarshalAs(UnmanagedType.Struct)]
        [DispId(121), MethodImpl(MethodImplOptions.InternalCall)]
        set;
    }

    /// <summary>
    /// A number assigned to a dynamic property is boxed and sent in the VARIANT type matching its
    /// managed type. For example, a double goes as VT_R8 and a decimal as VT_DECIMAL, so the
    /// component receives whatever numeric type the caller used.
    /// </summary>
    [DispId(122)]
    dynamic WalutaKurs
    {
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(122), MethodImpl(MethodImplOptions.InternalCall)]
        get;
        [param: In]
        [param: MarshalAs(UnmanagedType.Struct)]
        [DispId(122), MethodImpl(MethodImplOptions.InternalCall)]
        set;
    }

    [DispId(127)]
    dynamic PlatnoscGotowkaKwota
    {
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(127), MethodImpl(MethodImplOptions.InternalCall)]
        get;
        [param: In]
        [param: MarshalAs(UnmanagedType.Struct)]
        [DispId(127), MethodImpl(MethodImplOptions.InternalCall)]
        set;
    }

    [DispId(129)]
    dynamic PlatnoscKartaId
    {
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(129), MethodImpl(MethodImplOptions.InternalCall)]
        get;
        [param: In]
        [param: MarshalAs(UnmanagedType.Struct)]
        [DispId(129), MethodImpl(MethodImplOptions.InternalCall)]
        set;
    }

    [DispId(130)]
    dynamic PlatnoscKartaKwota
    {
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(130), MethodImpl(MethodImplOptions.InternalCall)]
        get;
        [param: In]
        [param: MarshalAs(UnmanagedType.Struct)]
        [DispId(130), MethodImpl(MethodImplOptions.InternalCall)]
        set;
    }

    [DispId(131)]
    dynamic PlatnoscRatyId
    {
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(131), MethodImpl(MethodImplOptions.InternalCall)]
        get;
        [param: In]
        [param: MarshalAs(UnmanagedType.Struct)]
        [DispId(131), MethodImpl(MethodImplOptions.InternalCall)]
        set;
    }

    [DispId(132)]
    dynamic PlatnoscRatyKwota
    {
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(132), MethodImpl(MethodImplOptions.InternalCall)]
        get;
        [param: In]
        [param: MarshalAs(UnmanagedType.Struct)]
        [DispId(132), MethodImpl(MethodImplOptions.InternalCall)]
        set;
    }

    [DispId(133)]
    dynamic PlatnoscKredytId
    {
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(133), MethodImpl(MethodImplOptions.InternalCall)]
        get;
        [param: In]
        [param: MarshalAs(UnmanagedType.Struct)]
        [DispId(133), MethodImpl(MethodImplOptions.InternalCall)]
        set;
    }

    [DispId(134)]
    dynamic PlatnoscKredytTermin
    {
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(134), MethodImpl(MethodImplOptions.InternalCall)]
        get;
        [param: In]
        [param: MarshalAs(UnmanagedType.Struct)]
        [DispId(134), MethodImpl(MethodImplOptions.InternalCall)]
        set;
    }

    [DispId(135)]
    dynamic PlatnoscKredytKwota
    {
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(135), MethodImpl(MethodImplOptions.InternalCall)]
        get;
        [param: In]
        [param: MarshalAs(UnmanagedType.Struct)]
        [DispId(135), MethodImpl(MethodImplOptions.InternalCall)]
        set;
    }

    [DispId(136)]
    dynamic KwotaDoZaplaty { [return: MarshalAs(UnmanagedType.Struct)] [DispId(136), MethodImpl(MethodImplOptions.InternalCall)] get; }

    [DispId(140)]
    dynamic KategoriaId
    {
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(140), MethodImpl(MethodImplOptions.InternalCall)]
        get;
        [param: In]
        [param: MarshalAs(UnmanagedType.Struct)]
        [DispId(140), MethodImpl(MethodImplOptions.InternalCall)]
        set;
    }

    [DispId(142)]
    dynamic Podtytul
    {
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(142), MethodImpl(MethodImplOptions.InternalCall)]
        get;
        [param: In]
        [param: MarshalAs(UnmanagedType.Struct)]
        [DispId(142), MethodImpl(MethodImplOptions.InternalCall)]
        set;
    }

    [DispId(143)]
    dynamic Uwagi
    {
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(143), MethodImpl(MethodImplOptions.InternalCall)]
        get;
        [param: In]
        [param: MarshalAs(UnmanagedType.Struct)]
        [DispId(143), MethodImpl(MethodImplOptions.InternalCall)]
        set;
    }

    /// <summary>
    /// WartoscBrutto, WartoscVat and WartoscNetto, like KwotaDoZaplaty above, are get-only and can
    /// only be read from the COM object.
    /// </summary>
    [DispId(144)]
    dynamic WartoscBrutto { [return: MarshalAs(UnmanagedType.Struct)] [DispId(144), MethodImpl(MethodImplOptions.InternalCall)] get; }

    [DispId(145)]
    dynamic WartoscVat { [return: MarshalAs(UnmanagedType.Struct)] [DispId(145), MethodImpl(MethodImplOptions.InternalCall)] get; }

    [DispId(146)]
    dynamic WartoscNetto { [return: MarshalAs(UnmanagedType.Struct)] [DispId(146), MethodImpl(MethodImplOptions.InternalCall)] get; }

    [DispId(154)]
    dynamic TransakcjaRodzajOperacjiVat
    {
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(154), MethodImpl(MethodImplOptions.InternalCall)]
        get;
        [param: In]
        [param: MarshalAs(UnmanagedType.Struct)]
        [DispId(154), MethodImpl(MethodImplOptions.InternalCall)]
        set;
    }

    [DispId(155)]
    dynamic TransakcjaKod
    {
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(155), MethodImpl(MethodImplOptions.InternalCall)]
        get;
        [param: In]
        [param: MarshalAs(UnmanagedType.Struct)]
        [DispId(155), MethodImpl(MethodImplOptions.InternalCall)]
        set;
    }

    /// <summary>
    /// Typed as plain int rather than dynamic, so it marshals as a 32-bit integer and callers get
    /// compile-time typing; it is get-only.
    /// </summary>
    [DispId(169)]
    int Typ { [DispId(169), MethodImpl(MethodImplOptions.InternalCall)] get; }

    /// <summary>
    /// IndexerName emits the indexer in metadata as a property named PoleWlasne, while C# code
    /// writes doc[name]; the call still dispatches by DispId 173. The name crosses as a BSTR and
    /// the value as a VARIANT in both directions, so one call reads or writes a field chosen by a
    /// string at runtime.
    /// </summary>
    [IndexerName("PoleWlasne")]
    [DispId(173)]
    object this[[In][MarshalAs(UnmanagedType.BStr)] string bstrNazwa]
    {
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(173), MethodImpl(MethodImplOptions.InternalCall)]
        get;
        [param: In]
        [param: MarshalAs(UnmanagedType.Struct)]
        [DispId(173), MethodImpl(MethodImplOptions.InternalCall)]
        set;
    }

    /// <summary>
    /// The path crosses as a BSTR and the TypPlikuEnum as its underlying integer value.
    /// </summary>
    [DispId(176), MethodImpl(MethodImplOptions.InternalCall)]
    void DrukujDoPliku([In][MarshalAs(UnmanagedType.BStr)] string bstrPlik, [In] TypPlikuEnum eVal);

    [DispId(182)]
    dynamic PlatnoscPrzelewKwota
    {
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(182), MethodImpl(MethodImplOptions.InternalCall)]
        get;
        [param: In]
        [param: MarshalAs(UnmanagedType.Struct)]
        [DispId(182), MethodImpl(MethodImplOptions.InternalCall)]
        set;
    }

    /// <summary>
    /// Same arguments as DrukujDoPliku, preceded by an int. Argument order must match the COM
    /// signature, because the values are passed positionally.
    /// </summary>
    [DispId(213), MethodImpl(MethodImplOptions.InternalCall)]
    void DrukujDoPlikuWgWzorca([In] int lWzorzec, [In][MarshalAs(UnmanagedType.BStr)] string bstrPlik, [In] TypPlikuEnum eVal);

    [DispId(223)]
    dynamic DataZakonczeniaDostawy
    {
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(223), MethodImpl(MethodImplOptions.InternalCall)]
        get;
        [param: In]
        [param: MarshalAs(UnmanagedType.Struct)]
        [DispId(223), MethodImpl(MethodImplOptions.InternalCall)]
        set;
    }

    /// <summary>
    /// A bool with no MarshalAs gets the default COM interop marshaling and crosses as a
    /// VARIANT_BOOL, where true is -1 and false is 0.
    /// </summary>
    [DispId(224)]
    bool MetodaKasowa
    {
        [DispId(224), MethodImpl(MethodImplOptions.InternalCall)]
        get;
        [DispId(224), MethodImpl(MethodImplOptions.InternalCall)]
        [param: In]
        set;
    }

    [DispId(226)]
    dynamic DataSprzedazy
    {
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(226), MethodImpl(MethodImplOptions.InternalCall)]
        get;
        [param: In]
        [param: MarshalAs(UnmanagedType.Struct)]
        [DispId(226), MethodImpl(MethodImplOptions.InternalCall)]
        set;
    }

    /// <summary>
    /// Plain int in both directions, so assigning it sends the 32-bit value with no VARIANT
    /// wrapping, unlike the dynamic members around it.
    /// </summary>
    [DispId(253)]
    int AdresDostawyId
    {
        [DispId(253), MethodImpl(MethodImplOptions.InternalCall)]
        get;
        [DispId(253), MethodImpl(MethodImplOptions.InternalCall)]
        [param: In]
        set;
    }

    [DispId(272)]
    dynamic PodzielonaPlatnosc
    {
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(272), MethodImpl(MethodImplOptions.InternalCall)]
        get;
        [param: In]
        [param: MarshalAs(UnmanagedType.Struct)]
        [DispId(272), MethodImpl(MethodImplOptions.InternalCall)]
        set;
    }
}

/// <summary>
/// Uses the same ComImport and TypeIdentifier pattern as SuDokument with its own Guid. Callers
/// obtain it as the return value of SuDokumentyManager.Wybierz.
/// </summary>
[ComImport]
[Guid("B3B2B038-65B2-495B-A488-F2CF1DB7F57A")]
[TypeIdentifier]
public interface SuDokumentyLista : _Lista
{
    [DispId(61439)]
    bool MultiSelekcja
    {
        [DispId(61439), MethodImpl(MethodImplOptions.InternalCall)]
        get;
        [DispId(61439), MethodImpl(MethodImplOptions.InternalCall)]
        [param: In]
        set;
    }

    /// <summary>
    /// Has no parameters and returns nothing, so it can work only from state held by the COM
    /// object, including whatever this interface's setters have written before the call.
    /// </summary>
    [DispId(61438), MethodImpl(MethodImplOptions.InternalCall)]
    void Wyswietl();

    /// <summary>
    /// Returns a typed Iterator interface pointer rather than a VARIANT, so the caller walks the
    /// identifiers through Iterator's own members.
    /// </summary>
    [DispId(61437), MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Interface)]
    Iterator ZaznaczoneId();

    /// <summary>
    /// Enum-typed property whose value crosses as the enum's underlying integer, so the managed
    /// enum constants must match the numbers the COM component uses.
    /// </summary>
    [DispId(61435)]
    FiltrOkresEnum FiltrOkres
    {
        [DispId(61435), MethodImpl(MethodImplOptions.InternalCall)]
        get;
        [DispId(61435), MethodImpl(MethodImplOptions.InternalCall)]
        [param: In]
        set;
    }

    /// <summary>
    /// By default a DateTime parameter marshals as an OLE Automation DATE: a double counting days,
    /// with the time of day as the fractional part, so noon adds 0.5.
    /// </summary>
    [DispId(61434), MethodImpl(MethodImplOptions.InternalCall)]
    void FiltrOkresUstawDowolnyMiesiac([In] DateTime okresMiesiac);

    [DispId(61429)]
    FiltrSuDokumentOpcjeEnum FiltrTypOpcje
    {
        [DispId(61429), MethodImpl(MethodImplOptions.InternalCall)]
        get;
        [DispId(61429), MethodImpl(MethodImplOptions.InternalCall)]
        [param: In]
        set;
    }
}

/// <summary>
/// Casting a COM object to this interface makes the runtime QueryInterface for this Guid, and the
/// cast throws InvalidCastException if the object does not support it.
/// </summary>
[ComImport]
[Guid("D0253C29-C18B-466C-91FC-B0D29BF38ADB")]
[TypeIdentifier]
public interface SuDokumentyManager : _GTA
{
    [DispId(108), MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Interface)]
    SuDokumentyLista Wybierz();

    /// <summary>
    /// The Id goes across as a VARIANT, so any boxed value compiles, and a wrong type shows up only
    /// as a COM failure at runtime. The result is marshaled as IDispatch and typed dynamic, so
    /// every member access on it binds late, and a misspelled member name fails only when executed.
    /// </summary>
    [DispId(61437), MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.IDispatch)]
    dynamic Wczytaj([In][MarshalAs(UnmanagedType.Struct)] object Id);
}
