-- ZAŚLEPKA (stand-in): schemat zastępczej bazy podmiotu Subiekta GT.
-- Subiekt GT trzyma podmiot w bazie MS SQL; tutaj podmiot to jeden plik SQLite (<Baza>.sqlite),
-- tworzony z tego pliku. Tylko tabele i kolumny, które czyta i zapisuje SQL projektu oraz zaślepka
-- Sfery, z typami kolumn SQL Servera (int, bit, money, datetime, varchar) - zaślepka ADODB podaje
-- Field.Value według zadeklarowanego typu. Bez wierszy: wiersze wstawiają uruchomienia i testy.
-- Daty zapisywane tekstem 'yyyy-MM-dd HH:mm:ss' (tak zapisuje Microsoft.Data.Sqlite parametr DateTime).
-- Kolumny KSeF (dok_StatusKSeF, dok_TrybObslugiKSeF, dok_NumerKSeF) ma bieżąca wersja Subiekta GT;
-- podmiot starszej wersji: ALTER TABLE dok__Dokument DROP COLUMN ... (SQLite >= 3.35).

CREATE TABLE dok__Dokument (
    dok_Id int NOT NULL PRIMARY KEY,
    dok_Typ int NOT NULL,
    dok_Podtyp int NOT NULL DEFAULT 0,
    dok_NrPelny varchar(30) NULL,
    dok_NrPelnyOryg varchar(30) NULL,
    dok_DoDokNrPelny varchar(30) NULL,
    dok_Nr int NULL,
    dok_MagId int NULL,
    dok_KatId int NULL,
    dok_Status int NOT NULL DEFAULT 0,
    dok_PlatnikId int NULL,
    dok_OdbiorcaId int NULL,
    dok_AdresDostawyAdreshId int NULL,
    dok_DataWyst datetime NULL,
    dok_DataMag datetime NULL,
    dok_DataZakonczenia datetime NULL,
    dok_Podtytul varchar(50) NULL,
    dok_Uwagi varchar(500) NULL,
    dok_WartNetto money NOT NULL DEFAULT 0,
    dok_WartVat money NOT NULL DEFAULT 0,
    dok_WartBrutto money NOT NULL DEFAULT 0,
    dok_KwDoZaplaty money NOT NULL DEFAULT 0,
    dok_Waluta varchar(3) NULL,
    dok_WalutaKurs money NOT NULL DEFAULT 1,
    dok_PlatGotowka money NOT NULL DEFAULT 0,
    dok_PlatPrzelew money NOT NULL DEFAULT 0,
    dok_PlatKarta money NOT NULL DEFAULT 0,
    dok_PlatKartaId int NULL,
    dok_PlatKredyt money NOT NULL DEFAULT 0,
    dok_PlatKredytId int NULL,
    dok_PlatTermin datetime NULL,
    dok_PlatRaty money NOT NULL DEFAULT 0,
    dok_PlatRatyId int NULL,
    dok_CenyNetto bit NOT NULL DEFAULT 1,
    dok_MetodaKasowa bit NOT NULL DEFAULT 0,
    dok_PodzielonaPlatnosc bit NOT NULL DEFAULT 0,
    dok_TransakcjaKod varchar(20) NULL,
    dok_RodzajOperacjiVat int NULL,
    dok_StatusKSeF int NOT NULL DEFAULT 0,
    dok_TrybObslugiKSeF int NOT NULL DEFAULT 0,
    dok_NumerKSeF varchar(50) NULL
);

CREATE TABLE dok_Pozycja (
    ob_Id int NOT NULL PRIMARY KEY,
    ob_DokId int NOT NULL,
    ob_Lp int NOT NULL DEFAULT 0,
    ob_TowId int NULL,
    ob_Opis varchar(500) NULL,
    ob_Ilosc money NOT NULL DEFAULT 0,
    ob_Jm varchar(10) NULL,
    ob_VatId int NULL,
    ob_VatProcent money NOT NULL DEFAULT 0,
    ob_Rabat money NOT NULL DEFAULT 0,
    ob_CenaNetto money NOT NULL DEFAULT 0,
    ob_CenaBrutto money NOT NULL DEFAULT 0,
    ob_WartNetto money NOT NULL DEFAULT 0,
    ob_WartBrutto money NOT NULL DEFAULT 0,
    ob_WartNettoPrzedRabatem money NOT NULL DEFAULT 0,
    ob_WartBruttoPrzedRabatem money NOT NULL DEFAULT 0
);

CREATE TABLE kh__Kontrahent (
    kh_Id int NOT NULL PRIMARY KEY,
    kh_Symbol varchar(20) NULL,
    kh_Typ int NOT NULL DEFAULT 0,
    kh_Osoba bit NOT NULL DEFAULT 0,
    kh_Imie varchar(20) NULL,
    kh_Nazwisko varchar(51) NULL,
    kh_EMail varchar(255) NULL,
    kh_EFakturyZgoda bit NOT NULL DEFAULT 0,
    kh_EFakturyData datetime NULL
);

CREATE TABLE tw__Towar (
    tw_Id int NOT NULL PRIMARY KEY,
    tw_Symbol varchar(20) NULL,
    tw_Nazwa varchar(50) NULL,
    tw_Opis varchar(255) NULL,
    tw_Rodzaj int NOT NULL DEFAULT 1,
    tw_PodstKodKresk varchar(20) NULL,
    tw_JednMiary varchar(10) NULL,
    tw_IdVatSp int NULL,
    tw_PKWiU varchar(20) NULL,
    tw_DostSymbol varchar(20) NULL,
    tw_Uwagi varchar(255) NULL,
    tw_WWW varchar(255) NULL,
    tw_Masa money NULL,
    tw_Szerokosc money NULL,
    tw_Wysokosc money NULL,
    tw_Glebokosc money NULL
);

CREATE TABLE tw_Cena (
    tc_Id int NOT NULL PRIMARY KEY,
    tc_IdTowar int NOT NULL,
    tc_CenaNetto1 money NULL,
    tc_CenaBrutto1 money NULL
);

CREATE TABLE adr__Ewid (
    adr_Id int NOT NULL PRIMARY KEY,
    adr_IdObiektu int NULL,
    adr_TypAdresu int NOT NULL, -- 8 = podmiot; zaślepka Sfery: 1 = adres główny, 11 = adres dostawy kontrahenta
    adr_Nazwa varchar(50) NULL,
    adr_NazwaPelna varchar(255) NULL,
    adr_Telefon varchar(35) NULL,
    adr_Ulica varchar(60) NULL,
    adr_NrDomu varchar(10) NULL,
    adr_NrLokalu varchar(10) NULL,
    adr_Kod varchar(8) NULL,
    adr_Miejscowosc varchar(40) NULL,
    adr_IdPanstwo int NULL,
    adr_NIP varchar(20) NULL
);

CREATE TABLE adr_Historia (
    adrh_Id int NOT NULL PRIMARY KEY,
    adrh_IdAdresu int NULL,
    adrh_Nazwa varchar(50) NULL,
    adrh_NazwaPelna varchar(255) NULL,
    adrh_Telefon varchar(35) NULL,
    adrh_Ulica varchar(60) NULL,
    adrh_NrDomu varchar(10) NULL,
    adrh_NrLokalu varchar(10) NULL,
    adrh_Kod varchar(8) NULL,
    adrh_Miejscowosc varchar(40) NULL,
    adrh_IdPanstwo int NULL,
    adrh_NIP varchar(20) NULL
);

CREATE TABLE sl_Magazyn (
    mag_Id int NOT NULL PRIMARY KEY,
    mag_Symbol varchar(3) NOT NULL,
    mag_Nazwa varchar(50) NULL,
    mag_Glowny bit NOT NULL DEFAULT 0
);

CREATE TABLE sl_Kategoria (
    kat_Id int NOT NULL PRIMARY KEY,
    kat_Nazwa varchar(50) NOT NULL
);

CREATE TABLE sl_Panstwo (
    pa_Id int NOT NULL PRIMARY KEY,
    pa_Nazwa varchar(50) NOT NULL,
    pa_KodPanstwaUE varchar(2) NULL,
    pa_CzlonekUE bit NOT NULL DEFAULT 0
);

CREATE TABLE sl_FormaPlatnosci (
    fp_Id int NOT NULL PRIMARY KEY,
    fp_Nazwa varchar(50) NOT NULL,
    fp_Termin int NOT NULL DEFAULT 0,
    fp_Typ int NOT NULL DEFAULT 0
);

CREATE TABLE sl_StawkaVAT (
    vat_Id int NOT NULL PRIMARY KEY,
    vat_Nazwa varchar(50) NOT NULL,
    vat_Stawka money NOT NULL DEFAULT 0,
    vat_Symbol varchar(5) NOT NULL,
    vat_CzyWidoczna bit NOT NULL DEFAULT 1
);

CREATE TABLE sl_Waluta (
    wl_Symbol varchar(3) NOT NULL PRIMARY KEY,
    wl_Nazwa varchar(50) NULL
);

CREATE TABLE wy_Wzorzec (
    wzw_Id int NOT NULL PRIMARY KEY,
    wzw_Nazwa varchar(100) NOT NULL,
    wzw_Typ int NOT NULL,
    wzw_Widoczny bit NOT NULL DEFAULT 1,
    wzw_TypPliku int NOT NULL DEFAULT 0
);

CREATE TABLE pw_Pole (
    pwp_Id int NOT NULL PRIMARY KEY,
    pwp_TypObiektu int NOT NULL,
    pwp_Nazwa varchar(50) NOT NULL,
    pwp_Pole varchar(20) NOT NULL,
    pwp_Typ int NOT NULL,
    pwp_IdSlownika int NULL,
    pwp_Select varchar(1000) NULL
);

CREATE TABLE pw_Dane (
    pwd_Id int NOT NULL PRIMARY KEY,
    pwd_IdObiektu int NOT NULL,
    pwd_TypObiektu int NOT NULL,
    pwd_Data01 datetime NULL, pwd_Data02 datetime NULL, pwd_Data03 datetime NULL, pwd_Data04 datetime NULL, pwd_Data05 datetime NULL,
    pwd_Liczba01 int NULL, pwd_Liczba02 int NULL, pwd_Liczba03 int NULL, pwd_Liczba04 int NULL, pwd_Liczba05 int NULL,
    pwd_Tekst01 varchar(255) NULL, pwd_Tekst02 varchar(255) NULL, pwd_Tekst03 varchar(255) NULL, pwd_Tekst04 varchar(255) NULL, pwd_Tekst05 varchar(255) NULL,
    pwd_Kwota01 money NULL, pwd_Kwota02 money NULL, pwd_Kwota03 money NULL, pwd_Kwota04 money NULL, pwd_Kwota05 money NULL,
    pwd_Fk01 int NULL, pwd_Fk02 int NULL, pwd_Fk03 int NULL, pwd_Fk04 int NULL, pwd_Fk05 int NULL,
    pwd_Flaga01 bit NULL, pwd_Flaga02 bit NULL, pwd_Flaga03 bit NULL, pwd_Flaga04 bit NULL, pwd_Flaga05 bit NULL
);

CREATE TABLE sl_Wlasny (
    sw_Id int NOT NULL PRIMARY KEY,
    sw_SlownikId int NOT NULL,
    sw_Nazwa varchar(50) NOT NULL
);

CREATE TABLE gt_Atrybut (
    gta_Id int NOT NULL PRIMARY KEY,
    gta_IdObiektuGt int NOT NULL,
    gta_IdObiektu int NOT NULL,
    gta_Nazwa varchar(50) NOT NULL,
    gta_Wartosc varchar(255) NULL
);

CREATE TABLE pd_Uzytkownik (
    uz_Id int NOT NULL PRIMARY KEY,
    uz_Identyfikator varchar(20) NOT NULL,
    uz_Imie varchar(20) NULL,
    uz_Nazwisko varchar(51) NULL,
    uz_Haslo varchar(255) NULL
);

CREATE TABLE pd_Licencja (
    lic_Id int NOT NULL PRIMARY KEY,
    lic_Produkt varchar(100) NOT NULL
);
