/*
 * Declares the managed views of COM types through which the program reaches an external COM
 * server, along with an enum of product codes. Each interface is tied to the server's definition
 * by its Guid. Each one carries TypeIdentifier, so the runtime treats it as the same type as any
 * other definition with that identity. Every member is InternalCall, so COM interop supplies the
 * bodies and marshals each argument and result. Callers obtain instances from the server, read or
 * write their properties, and on Kontrahent may call Zamknij.
 */
namespace ZenleZa
{
    /// <summary>
    /// ComImport means no managed implementation exists; an Okno is only ever a runtime-callable
    /// wrapper around a server object. Member order sets vtable slots for early-bound calls, after
    /// those inherited from _GTA, so reordering or inserting members here changes which native
    /// method a call reaches.
    /// </summary>
    [global::System.Runtime.InteropServices.ComImport()]
    [global::System.Runtime.InteropServices.Guid("280260B3-08A8-4634-9729-0071888FABFD")]
    [global::System.Runtime.InteropServices.TypeIdentifier()]
    public interface Okno : _GTA
    {
        /// <summary>
        /// Widoczne is a bool read and written through DISPID 2; in COM interfaces a bool crosses
        /// the boundary as VARIANT_BOOL unless MarshalAs says otherwise. The setter's In attribute
        /// marshals the value one way, to the server only.
        /// </summary>
        [System.Runtime.InteropServices.DispId(2)]
        bool Widoczne { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispId(2)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispId(2)] [param: System.Runtime.InteropServices.In] set; }
    }

    /// <summary>
    /// TypeIdentifier with a scope GUID and an identifier matches this enum to the server's enum by
    /// that pair instead of by a Guid attribute. Both strings must stay exactly as they are for the
    /// equivalence to hold.
    /// </summary>
    [global::System.Runtime.InteropServices.TypeIdentifier("F1E91071-83CC-4766-90BA-E038B005ACE5", "InsERT.ProduktEnum")]
    public enum ProduktEnum
    {
        /// <summary>
        /// Values run from 1 to 6 and no member is 0, so default(ProduktEnum) or an unset field
        /// holds 0, which matches no named member; switch statements over this enum should handle
        /// that case.
        /// </summary>
        gtaProduktSubiekt = 1,
        gtaProduktRachmistrz = 2,
        gtaProduktRewizor = 3,
        gtaProduktGratyfikant = 4,
        gtaProduktMikroGratyfikant = 5,
        gtaProduktGestor = 6
    }

    /// <summary>
    /// LicenseInfo inherits no other interface, so its single property occupies the first slot
    /// after the standard IDispatch members.
    /// </summary>
    [global::System.Runtime.InteropServices.ComImport]
    [global::System.Runtime.InteropServices.Guid("A724C9CA-6F33-4B6A-87F6-70CE22573079")]
    [global::System.Runtime.InteropServices.TypeIdentifier()]
    public interface LicenseInfo
    {
        /// <summary>
        /// Produkt is read-only; the server's BSTR is turned into a managed string on return, and a
        /// null BSTR arrives as null.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1)]
        string Produkt { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispId(1)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] get; }
    }

    /// <summary>
    /// DefaultMember names Identyfikator, which pairs with its DISPID 0, the IDispatch value
    /// member, so a late-bound read of the object's default value returns that identifier.
    /// Kontrahent's own members come after those inherited from _Obiekt.
    /// </summary>
    [global::System.Runtime.InteropServices.ComImport]
    [global::System.Runtime.InteropServices.Guid("B0AAA426-35E6-4893-B529-16ED0991D875")]
    [global::System.Reflection.DefaultMember("Identyfikator")]
    [global::System.Runtime.InteropServices.TypeIdentifier()]
    public interface Kontrahent : _Obiekt
    {
        /// <summary>
        /// The identifier comes back as a VARIANT boxed into object; its runtime type depends on
        /// what the server puts in it, so callers should test the type before casting. It has no
        /// setter.
        /// </summary>
        [System.Runtime.InteropServices.DispId(0)]
        object Identyfikator { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispId(0)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] get; }
        /// <summary>
        /// Zamknij takes no arguments and returns nothing; any failure HRESULT from the server
        /// surfaces as an exception in the caller. Its DispId must match the server's exactly.
        /// </summary>
        [System.Runtime.InteropServices.DispId(61435)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Zamknij();

        // --- DANE PODSTAWOWE ---
        [System.Runtime.InteropServices.DispId(101)]
        dynamic Symbol { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispId(101)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispId(101)] [param: System.Runtime.InteropServices.In] [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] set; }
        /// <summary>
        /// Nazwa and the other dynamic properties marshal as VARIANT in both directions. Reads bind
        /// at run time to whatever the server returns, such as a string or an empty or null
        /// variant, and writes accept any value that converts to a VARIANT.
        /// </summary>
        [System.Runtime.InteropServices.DispId(103)]
        dynamic Nazwa { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispId(103)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispId(103)] [param: System.Runtime.InteropServices.In] [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] set; }
        /// <summary>
        /// The getter and setter repeat DispId 104 because dispatch-based access looks up each
        /// accessor by that number; the value on the property and on both accessors must stay
        /// equal.
        /// </summary>
        [System.Runtime.InteropServices.DispId(104)]
        dynamic NazwaPelna { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispId(104)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispId(104)] [param: System.Runtime.InteropServices.In] [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] set; }
        /// <summary>
        /// Ulica, NrDomu and NrLokalu use DispIds 105, 106 and 107, each fixed by the server; the
        /// name is not used for dispatch binding here, only the number.
        /// </summary>
        [System.Runtime.InteropServices.DispId(105)]
        dynamic Ulica { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispId(105)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispId(105)] [param: System.Runtime.InteropServices.In] [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] set; }
        /// <summary>
        /// A value assigned here goes out as a VARIANT, so a numeric house number is sent as a
        /// number, not as text, unless the caller converts it first.
        /// </summary>
        [System.Runtime.InteropServices.DispId(106)]
        dynamic NrDomu { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispId(106)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispId(106)] [param: System.Runtime.InteropServices.In] [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] set; }
        /// <summary>
        /// Because the result is dynamic, member access on it is resolved at run time, and a wrong
        /// member name fails only when the line executes.
        /// </summary>
        [System.Runtime.InteropServices.DispId(107)]
        dynamic NrLokalu { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispId(107)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispId(107)] [param: System.Runtime.InteropServices.In] [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] set; }
        /// <summary>
        /// KodPocztowy is passed through as a VARIANT with no formatting or validation on this
        /// side.
        /// </summary>
        [System.Runtime.InteropServices.DispId(108)]
        dynamic KodPocztowy { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispId(108)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispId(108)] [param: System.Runtime.InteropServices.In] [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] set; }
        /// <summary>
        /// Miejscowosc uses DispId 109; the next declared property jumps to 111, so these numbers
        /// are not contiguous and none can be derived from its neighbour.
        /// </summary>
        [System.Runtime.InteropServices.DispId(109)]
        dynamic Miejscowosc { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispId(109)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispId(109)] [param: System.Runtime.InteropServices.In] [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] set; }
        /// <summary>
        /// Panstwo is likewise a VARIANT, and its read type depends on what the server stores, so
        /// comparing it without checking the type may fail at run time.
        /// </summary>
        [System.Runtime.InteropServices.DispId(111)]
        dynamic Panstwo { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispId(111)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispId(111)] [param: System.Runtime.InteropServices.In] [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] set; }
        /// <summary>
        /// NIP is a VARIANT both ways; assigning a managed string sends a BSTR variant, and
        /// assigning null sends an empty or null variant, depending on interop conversion.
        /// </summary>
        [System.Runtime.InteropServices.DispId(112)]
        dynamic NIP { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispId(112)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispId(112)] [param: System.Runtime.InteropServices.In] [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] set; }
        /// <summary>
        /// Email uses DispId 115; 113 and 114 are not declared here, so those server members cannot
        /// be reached through this interface.
        /// </summary>
        [System.Runtime.InteropServices.DispId(115)]
        dynamic Email { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispId(115)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispId(115)] [param: System.Runtime.InteropServices.In] [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] set; }

        // --- DANE OSOBY KONTAKTOWEJ ---
        [System.Runtime.InteropServices.DispId(180)]
        bool Osoba { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispId(180)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispId(180)] [param: System.Runtime.InteropServices.In] set; }
        /// <summary>
        /// Unlike the address properties, OsobaImie is typed string and marshalled as BSTR, so a
        /// read yields a managed string or null and a write accepts only a string.
        /// </summary>
        [System.Runtime.InteropServices.DispId(181)]
        string OsobaImie { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispId(181)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispId(181)] [param: System.Runtime.InteropServices.In] [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] set; }
        /// <summary>
        /// OsobaNazwisko follows the same BSTR rule as OsobaImie; the two setters are independent
        /// calls, so setting one leaves the other unchanged on the server.
        /// </summary>
        [System.Runtime.InteropServices.DispId(182)]
        string OsobaNazwisko { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispId(182)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispId(182)] [param: System.Runtime.InteropServices.In] [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] set; }

        // --- ADRES DOSTAWY ---
        [System.Runtime.InteropServices.DispId(190)]
        dynamic AdrDostUlica { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispId(190)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispId(190)] [param: System.Runtime.InteropServices.In] [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] set; }
        /// <summary>
        /// The delivery address block repeats the main address shape with its own DispIds, 190
        /// onward. Writing here is a separate call from writing Ulica or NrDomu, and the two sets
        /// of values are not synchronised by this interface.
        /// </summary>
        [System.Runtime.InteropServices.DispId(191)]
        dynamic AdrDostNrDomu { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispId(191)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispId(191)] [param: System.Runtime.InteropServices.In] [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] set; }
        /// <summary>
        /// AdrDostNrLokalu is a VARIANT, as in the main address; a read may give an empty variant
        /// rather than a string.
        /// </summary>
        [System.Runtime.InteropServices.DispId(192)]
        dynamic AdrDostNrLokalu { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispId(192)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispId(192)] [param: System.Runtime.InteropServices.In] [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] set; }
        /// <summary>
        /// AdrDostKodPocztowy uses DispId 193, ten apart from KodPocztowy's 108 pattern only by the
        /// server's choice; each number must be copied from the server, not computed.
        /// </summary>
        [System.Runtime.InteropServices.DispId(193)]
        dynamic AdrDostKodPocztowy { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispId(193)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispId(193)] [param: System.Runtime.InteropServices.In] [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] set; }
        /// <summary>
        /// AdrDostMiejscowosc is followed by AdrDostPanstwo at 196; DispId 195 is not declared, so
        /// a server member with that number is not exposed here.
        /// </summary>
        [System.Runtime.InteropServices.DispId(194)]
        dynamic AdrDostMiejscowosc { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispId(194)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispId(194)] [param: System.Runtime.InteropServices.In] [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] set; }
        /// <summary>
        /// As the last member, AdrDostPanstwo takes the final vtable slot; adding members after it
        /// leaves the existing slots unchanged, whereas inserting them earlier shifts every later
        /// one.
        /// </summary>
        [System.Runtime.InteropServices.DispId(196)]
        dynamic AdrDostPanstwo { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispId(196)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispId(196)] [param: System.Runtime.InteropServices.In] [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] set; }
    }
}
