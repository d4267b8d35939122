/*
 * Builds a cash-flow style statement into the DataTable "Auswertung" inside DS, in a direct or an
 * indirect layout for either the SKR97 or the SKR98 table set, all during construction. The
 * constructor stores the filters and calls GetResultDataSet. That method loads the FiBu
 * parameters, resets the section sums, lets Collector read prior and current balances per position
 * number through the views t1 and t2, and lets FillDataRow keep each result row, detached, in
 * dictSK. It then walks the chosen layout table, copying matching rows into dt in layout order,
 * flipping signs, adding to section sums and emitting a heading row after each section.
 */
using System;
using System.Collections.Generic;
using WERKZEUG = WindowsControlLibrary.Globalization.Sprachtools;
#region Usings
using System.Linq;
using System.Text;
using Daten;
using Tools;
using Tools.Basis;
using System.Data;
using DatabaseLibrary.Base;
using FiBuModul;
#endregion

namespace AuswertungModul
{
    #region Kapitalfluss_Kolumbien Class

        /// <summary>
        /// Everything happens inside the constructor: after it returns, DS holds the finished table
        /// and the public section sums hold the totals that were written into the heading rows.
        /// Each instance serves one report. The layout tables are plain instance lists, and each
        /// inner list is either a single number, meaning a heading row, or a detail entry of six or
        /// seven numbers. The code reads a detail entry as: sign-source flag, add flag, range start
        /// or group key, range bound, second range bound, section index and, in indirect tables
        /// only, a difference flag.
        /// </summary>
        public class Kapitalfluss_Kolumbien
        {
        #region Variables

            /// <summary>
            /// Lookup of every row FillDataRow kept, keyed by the integer position number: a
            /// positive key holds the current-period row and the same number negated holds the
            /// prior-period row. For example, position 1305 may appear under 1305 for the current
            /// period and under -1305 for the prior period. The DataRows stored here are created
            /// with dt.NewRow but never added to dt. The layout walk changes them in place and adds
            /// copies, so any sign change written here is seen by every later lookup of the same
            /// key.
            /// </summary>
            Dictionary<Int32, SKValues> dictSK = new Dictionary<int, SKValues>();

            /// <summary>
            /// The public result: holds the single table dt, which GetResultDataSet adds before it
            /// defines the columns.
            /// </summary>
            public DataSet DS = new DataSet();
            /// <summary>
            /// Output table. It receives heading rows (Typ 1, Nummer 0) and copied detail rows (Typ
            /// 2, Nummer set to the position number) in the order the layout table lists them.
            /// </summary>
            DataTable dt = new DataTable("Auswertung");
            /// <summary>
            /// Row kind: 1 marks a section heading built from a single-number layout entry, and 2
            /// marks a detail row copied from dictSK.
            /// </summary>
            DataColumn dcTyp = new DataColumn("Typ", typeof(int));
            /// <summary>
            /// Integer position number of a detail row, read from result column 2. Heading rows
            /// store 0.
            /// </summary>
            DataColumn dcNummer = new DataColumn("Nummer", typeof(int));
            /// <summary>
            /// Display text. It comes from result column 3 or from a bilanzaufbau lookup, and
            /// NumberCleaner has stripped its short bracketed prefix or suffix.
            /// </summary>
            DataColumn dcBezeichnung = new DataColumn("Bezeichnung", typeof(string));
            /// <summary>
            /// Amount of the row. Sign handling in the layout walk and group totals in FillDataRow
            /// both change this column in the stored rows.
            /// </summary>
            DataColumn dcWert = new DataColumn("Wert", typeof(Decimal));
            /// <summary>
            /// Period label such as bezeichnungJahr. Difference rows carry both labels joined by "
            /// - ", and heading rows leave it unset.
            /// </summary>
            DataColumn dcJahr = new DataColumn("Jahr", typeof(string));
            #region SKR97 Direkt Texte indirekt Texte 
            /// <summary>
            /// SKR97 Direkte Positionstexte
            /// </summary>
            List<string> liKapitalDirekt_KolumbienSKR97 = new List<string> {"",
                                                                            "SALDO EFECTIVO INICIAL - SALDO ",
                                                                             "Ingresos por actividades ordinarias, otras ventas",
                                                                             "Devoluciones en ventas",
                                                                             "Deudores",
                                                                             "Pago a Proveedores Compras mercancías (inventarios)",
                                                                             "Cuentas por pagar",
                                                                             "Impuestos, gravámenes y tasas",
                                                                             "Beneficios a los empleados",
                                                                             "Otros pasivos",
                                                                             "Inversiones", 
                                                                             "Propiedad, Planta y Equipo", 
                                                                             "Otros activos", 
                                                                             "PROPIEDADES",
                                                                             "Obligaciones financieras",
                                                                             "Capitaización  y emisión de acciones (pagadas)",
                                                                             "Dividendos pagdos",
                                                                             "Venta de bonos" ,                                                            
                                                                             "SALDO EFECTIVO AL FINAL"
                                                                             };

            /// <summary>
            /// SKR97 Indirekte Positionstexte
            /// </summary> 
            List<string> liKapitalIndirekt_KolumbienSKR97 = new List<string> {"",
                                                                             "RESULTADOS DEL EJERCICIO - SADLO ",
                                                                             "Gastos Depreciaciones y amortizaciones",
                                                                             "Ingresos por Recuperaciones",
                                                                             "Cuentas por Cobrar y otras por cobrar",
                                                                             "INVENTARIOS", "Gastos pagados por anticipado",
                                                                             "Proveedores","Cuentas por pagar",
                                                                             "Impuestos, gravámenes y tasas",
                                                                             "Beneficios a los empleados",
                                                                             "Otros Pasivos","Inversiones","Propiedad, Planta y Equipo",
                                                                             "Otros activos",
                                                                             "PROPIEDADES",
                                                                             "Obligaciones financieras",
                                                                             "Capitaización  y emisión de acciones (pagadas)",
                                                                             "Dividendos pagdos",
                                                                             "Venta de bonos",
                                                                             "SALDO EFECTIVO AL FINAL"                                                                             
                                                                             };
            #endregion

            #region SKR98 Direkt Texte indirekt Texte 

            /// <summary>
            /// SKR98 Direkte Positionstexte
            /// </summary>
            List<string> liKapitalDirekt_KolumbienSKR98 = new List<string>{ "",
                                                                            "SALDO EFECTIVO INICIAL - SALDO ",
                                                                             "Efectivo generado por las actividades de operación",
                                                                             "Otros activos no financieros",
                                                                             "Pago a Proveedores Compras mercancías (inventarios) y Otras cuentas por pagar" ,
                                                                             "Propiedad, planta y equipo , propiedades de inversión , activos intangiblesy diferidos",
                                                                             "Inversiones",
                                                                             "Obligaciones con entidades bancarias"  ,
                                                                             "Otros recaudos y desembolsos financieros", 
                                                                             "SALDO EFECTIVO AL FINAL"
                                                                             };

            /// <summary>
            /// SKR98 Indirekte Positionstexte
            /// </summary>

            List<string> liKapitalIndirekt_KolumbienSKR98 = new List<string>
    {"","RESULTADOS DEL EJERCICIO - SADLO ",
    "Gastos Depreciaciones y amortizaciones",
    "Ingresos por Recuperaciones",
    "Cuentas por Cobrar y otras por cobrar",
    "Otros activos",
    "INVENTARIOS",
    "Cuentas por pagar Beneficios a los empleados",
    "Impuestos por pagar",
    "Cuentas por pagar y Otras por pagar",
    "Inversiones",
    "Obligaciones con entidades bancarias",
    "Otros recaudos y desembolsos financieros",
    "SALDO EFECTIVO AL FINAL"};


            #endregion
            #region SKR97 Direkt Kontennummern indirekt Kontennummern 
            /// <summary>
            /// Direkten Kontenbereich SKR97
            /// </summary>
            List<List<int>> liliKapitalDirekt_KolumbienSKR97 = new List<List<int>>
                                                          {  new List<int> {0,1,1105,1133,0,1},
                                                             new List<int> {1},
                                                             new List<int> {1,1,41,4105,4170,2},
                                                             new List<int> {1,1,4205,4265,0,2},
                                                             new List<int> {1,1,4295,0,0,2},
                                                             new List<int> {2},
                                                             new List<int> {1,-1,4175,0,0,3},
                                                             new List<int> {1,-1,4275,0,0,3},
                                                             new List<int> {3},
                                                             new List<int> {1,-1,13,1305,1399,4},
                                                             new List<int> {0,1,13,1305,1399,4},
                                                             new List<int> {4}, 
                                                             new List<int> {1,1,14,1405,1499,5},
                                                             new List<int> {1,1,22,2205,2225,5},
                                                             new List<int> {0,-1,22,2205,2225,5},
                                                             new List<int> {5},
                                                             new List<int> {1,1,23,2305,2370,6},
                                                             new List<int> {0,-1,23,2305,2370,6},
                                                             new List<int> {6},
                                                             new List<int> {1,1,24,2404,2495,7},
                                                             new List<int> {0,-1,24,2404,2495,7},
                                                             new List<int> {7},
                                                             new List<int> {1,1,25,2505,2540,8},
                                                             new List<int> {0,-1,25,2505,2540,8},
                                                             new List<int> {8}, 
                                                             new List<int> {1,1,28,2805,2895,9},
                                                             new List<int> {0,-1,28,2805,2895,9},
                                                             new List<int> {9} ,
                                                             new List<int> {1,1,12,1205,1280,10},
                                                             new List<int> {0,-1,12,1205,1280,10},
                                                             new List<int> {10},
                                                             new List<int> {1,1,15,1504,1588,11},
                                                             new List<int> {0,-1,15,1504,1588,11},
                                                             new List<int> {11} ,
                                                             new List<int> {1,1,18,1805,1805,12},
                                                             new List<int> {0,-1,18,1805,1805,12},
                                                             new List<int> {12} ,
                                                             new List<int> {1,1,19,1910,1995,13},
                                                             new List<int> {0,-1,19,1910,1995,13},
                                                             new List<int> {13} ,
                                                             new List<int> {1,1,21,2105,2195,14},
                                                             new List<int> {0,-1,21,2105,2195,14},
                                                             new List<int> {14} ,        
                                                             new List<int> {1,1,31,3105,3105,15},                                                                                                                            
                                                             new List<int> {15} ,  
                                                             new List<int> {1,-1,2360,0,0,16},                                                                                                                            
                                                             new List<int> {16} ,        
                                                             new List<int> {1,1,1215,0,0,17},                                                                                                                            
                                                             new List<int> {17} ,
                                                             new List<int> {1,1,11,1105,1133,18},new List<int> {18}
                                                           };

            /// <summary>
            /// Indirekten Kontenbereich SKR97
            /// </summary>
            List<List<int>> liliKapitalIndirekt_KolumbienSKR97 = new List<List<int>>
                                                          { new List<int> {1,1,3605,3610,0,1,0},
                                                             new List<int> {1},
                                                             new List<int> {1,1,5160,5199,0,2,0},
                                                             new List<int> {1,1,5260,5299,0,2,0},
                                                             new List<int> {2},
                                                             new List<int> {1,-1,4250,0,0,3,0},
                                                             new List<int> {3},
                                                             new List<int> {1,1,1305,1399,0,4,1},
                                                             new List<int> {4},
                                                             new List<int> {1,1,1405,1499,0,5,1},
                                                             new List<int> {5},
                                                             new List<int> {1,1,1705,0,0,6,1},
                                                             new List<int> {6},
                                                             new List<int> {1,1,22,2205,2225,7,1},
                                                             new List<int> {7},
                                                             new List<int> {1,1,23,2305,2370,8,1},
                                                             new List<int> {8},
                                                             new List<int> {1,1,24,2404,2495,9,1},
                                                             new List<int> {9},
                                                             new List<int> {1,1,25,2505,2540,10,1},
                                                             new List<int> {10},
                                                             new List<int> {1,1,28,2805,2895,11,1},
                                                             new List<int> {11},
                                                             new List<int> {1,1,12,1205,1280,12,0},
                                                             new List<int> {0,-1,12,1205,1280,12,0},
                                                             new List<int> {12},
                                                             new List<int> {1,1,15,1504,1588,13,0},
                                                             new List<int> {0,-1,15,1504,1588,13,0},
                                                             new List<int> {13},
                                                             new List<int> {1,1,18,1805,1805,14,0},
                                                             new List<int> {0,-1,18,1805,1805,14,0},
                                                             new List<int> {14},
                                                             new List<int> {1,1,19,1910,1995,15,0},
                                                             new List<int> {0,-1,19,1910,1995,15,0},
                                                             new List<int> {15},
                                                             new List<int> {1,1,21,2105,2195,16,0},
                                                             new List<int> {0,-1,21,2105,2195,16,0},
                                                             new List<int> {16},
                                                             new List<int> {1,1,31,3105,3105,17,0},
                                                             new List<int> {17},
                                                             new List<int> {1,-1,2360,0,0,18,0},
                                                             new List<int> {18},
                                                             new List<int> {1,1,1215,0,0,19,0},
                                                             new List<int> {19},
                                                             new List<int> {1,1,11,1105,1133,20,0},
                                                             new List<int> {20}
                                                           };

            #endregion
            #region SKR98 Direkt Kontennummern indirekt Kontennummern
            /// <summary>
            /// Direkten Kontenbereich SKR98
            /// </summary>
            List<List<int>> liliKapitalDirekt_KolumbienSKR98 = new List<List<int>>
                                                          { new List<int> {0,1,1105,1133,0,1},
                                                             new List<int> {1},
                                                             new List<int> {1,-1,4200,4299,0,2},
                                                             new List<int> {1,1,4300,4391,0,2},
                                                             new List<int> {1,-1,4395,0,0,2},
                                                             new List<int> {1,-1,1316,1317,0,2},
                                                             new List<int> {0,1,1316,1317,0,2},
                                                             new List<int> {1,1,48,4800,4819,2},
                                                             new List<int> {1,-1,1384,1387,0,2},
                                                             new List<int> {0,1,1384,1387,0,2},
                                                             new List<int> {1,-1,1415,0,0,2},
                                                             new List<int> {1,-1,1477,0,0,2},
                                                             new List<int> {0,1,1415,0,0,2},
                                                             new List<int> {0,1,1477,0,0,2},
                                                             new List<int> {2},
                                                             new List<int> {1,1,1902,1926,0,3},
                                                             new List<int> {0,-1,1902,1926,0,3},
                                                             new List<int> {3},
                                                             new List<int> {1,1,2401,2406,0,4},
                                                             new List<int> {0,-1,2401,2406,0,4},
                                                             new List<int> {1,1,2424,2515,0,4},
                                                             new List<int> {1,1,2901,2990,0,4},
                                                             new List<int> {0,-1,2424,2515,0,4},
                                                             new List<int> {0,-1,2901,2990,0,4},
                                                             new List<int> {4},
                                                             new List<int> {1,1,1605,1681,0,5},
                                                             new List<int> {1,1,1951,1970,0,5},
                                                             new List<int> {0,-1,1605,1681,0,5},
                                                             new List<int> {0,-1,1951,1970,0,5},
                                                             new List<int> {5},
                                                             new List<int> {1,1,12,1221,1238,6},
                                                             new List<int> {0,-1,12,1221,1238,6},
                                                             new List<int> {6},
                                                             new List<int> {1,1,2313,2317,0,7},
                                                             new List<int> {0,-1,2313,2317,0,7},
                                                             new List<int> {7},
                                                             new List<int> {1,1,4802,4806,0,8},
                                                             new List<int> {1,-1,5802,5804,0,8},
                                                             new List<int> {1,1,4811,4813,0,8},
                                                             new List<int> {1,-1,5811,5813,0,8},
                                                             new List<int> {8},
                                                             new List<int> {1,1,1105,1133,0,9},
                                                             new List<int> {9}};

            /// <summary>
            /// Indirekten Kontenbereich SKR98
            /// </summary>
            List<List<int>> liliKapitalIndirekt_KolumbienSKR98 = new List<List<int>> { new List<int> {1,1,3230,0,0,1,0},
                                                             new List<int> {1},
                                                             new List<int> {1,1,53,5346,5373,2,0},
                                                             new List<int> {2},
                                                             new List<int> {1,-1,480826,0,0,3,0},
                                                             new List<int> {3},
                                                             new List<int> {1,1,1316,1387,0,4,1},
                                                             new List<int> {1,1,14,1415,1477,4,1},
                                                             new List<int> {4},
                                                             new List<int> {1,1,1902,1926,0,5,1},
                                                             new List<int> {5},
                                                             new List<int> {1,1,15,1505,1530,6,1},
                                                             new List<int> {6},
                                                             new List<int> {1,1,25,2511,2513,7,1},
                                                             new List<int> {7},
                                                             new List<int> {1,1,2436,2436,0,8,1},
                                                             new List<int> {8},
                                                             new List<int> {1,1,24,2401,2495,9,1},
                                                             new List<int> {1,1,2901,2990,0,9,1},
                                                             new List<int> {9},
                                                             new List<int> {1,1,12,1221,1238,10,0},
                                                             new List<int> {0,-1,12,1221,1238,10,0},
                                                             new List<int> {10},
                                                             new List<int> {1,1,2313,2317,0,11,0},
                                                             new List<int> {0,-1,2313,2317,0,11,0},
                                                             new List<int> {11},
                                                             new List<int> {1,1,4802,4806,0,12,0},
                                                             new List<int> {1,-1,5802,5804,0,12,0},
                                                             new List<int> {1,1,4811,4813,0,12,0},
                                                             new List<int> {1,-1,5811,5813,0,12,0},
                                                             new List<int> {12},
                                                             new List<int> {1,1,1105,1133,0,13,0},
                                                             new List<int> {13}
                                                           };
            #endregion
        /// <summary>
        /// Decides which booking kind the SQL filters on: Journal adds eStapelKennzeichen = 1,
        /// Stapel adds eStapelKennzeichen = 0, and any other value adds no filter.
        /// </summary>
        private FiBuModul.Base.AuswertungsBereich bereich;
        /// <summary>
        /// Current-period bounds, compared inclusively against buchungsperiode.PeriodeID when view
        /// t2 is built. Collector throws if either one fails IsValidID.
        /// </summary>
        private int periodeBis;
        private int periodeVon;
        /// <summary>
        /// Prior-period bounds, used the same way for view t1 and checked first, so an invalid
        /// prior range stops Collector before any view is created.
        /// </summary>
        private int periodeBisVorher;
        private int periodeVonVorher;
        /// <summary>
        /// Both labels start as "Saldo " plus the passed year text. Heading row 1 later takes four
        /// characters from index 6 of bezeichnungVorjahr, so the Vorjahr text needs at least four
        /// characters, or Substring throws.
        /// </summary>
        private string bezeichnungJahr;
        private string bezeichnungVorjahr;
        /// <summary>
        /// True selects the direct layout tables and their Summed sums. False selects the indirect
        /// tables, their Summei sums and, for SKR98, the extra per-account UNION in Collector.
        /// </summary>
        private Boolean direkt;
        /// <summary>
        /// The inverse of the constructor's NullwerteUnterdrücken. When false, FillDataRow drops
        /// zero rows and the final cleanup removes two-digit groups that total zero.
        /// </summary>
        private Boolean leerPositionen;
        /// <summary>
        /// Chooses between the SKR98 and the SKR97 layout tables, prefix lists and sums. It also
        /// enables, together with the indirect layout, the extra account-level UNION in Collector.
        /// </summary>
        private Boolean skr98eingestellt;
        /// <summary>
        /// Set at the start of GetResultDataSet. Collector and the layout walk read
        /// fibuParam.SKR.ID to restrict every query to the active chart, so it has to be loaded
        /// before Collector runs.
        /// </summary>
        FiBuModul.FiBuEinrichtung.FiBuParameter fibuParam;
        //Variables for SKR97
        public decimal SummedKapitalSKR97Beneficios;
        /// <summary>
        /// Section sums of the SKR97 direct layout. Each one is the total of the range rows whose
        /// entry names its section index in position 5, and the heading row of that section shows
        /// it. Two-digit group rows are copied but not added here.
        /// </summary>
        public decimal SummedKapitalSKR97Capitaizacion;
        public decimal SummedKapitalSKR97Cuentas;
        public decimal SummedKapitalSKR97Deudores;
        public decimal SummedKapitalSKR97Devoluciones;
        public decimal SummedKapitalSKR97Dividendos;
        public decimal SummedKapitalSKR97Impuestos;
        public decimal SummedKapitalSKR97Ingressos;
        public decimal SummedKapitalSKR97Inversiones;
        public decimal SummedKapitalSKR97Obligaciones;
        public decimal SummedKapitalSKR97OtrosActivos;
        public decimal SummedKapitalSKR97Otrospasivos;
        public decimal SummedKapitalSKR97Pago;
        public decimal SummedKapitalSKR97Planta;
        public decimal SummedKapitalSKR97Propiedades;
        public decimal SummedKapitalSKR97SaldoFinal;
        public decimal SummedKapitalSKR97SaldoInitial;
        public decimal SummedKapitalSKR97Venta;
        /// <summary>
        /// Section sums of the SKR97 indirect layout, filled the same way. Entries with the
        /// difference flag contribute the current value plus the stored prior value instead of a
        /// single-period amount.
        /// </summary>
        public decimal SummeiKapitalSKR97Beneficios;
        public decimal SummeiKapitalSKR97Capitaizacion;
        public decimal SummeiKapitalSKR97CuentasCobrar;
        public decimal SummeiKapitalSKR97CuentasPaga;
        public decimal SummeiKapitalSKR97Dividendos;
        public decimal SummeiKapitalSKR97GastosDepreciaciones;
        public decimal SummeiKapitalSKR97GastosPagados;
        public decimal SummeiKapitalSKR97Impuestos;
        public decimal SummeiKapitalSKR97Ingresos;
        public decimal SummeiKapitalSKR97Inventarios;
        public decimal SummeiKapitalSKR97Inversiones;
        public decimal SummeiKapitalSKR97Obligaciones;
        public decimal SummeiKapitalSKR97OtrosActivos;
        public decimal SummeiKapitalSKR97OtrosPassivos;
        public decimal SummeiKapitalSKR97Planta;
        public decimal SummeiKapitalSKR97Propiedas;
        public decimal SummeiKapitalSKR97Proveedores;
        public decimal SummeiKapitalSKR97Resultados;
        public decimal SummeiKapitalSKR97Saldo;
        public decimal SummeiKapitalSKR97Venta;
        //variables for SKR98
        public decimal SummedKapitalSKR98Efectivo;
        /// <summary>
        /// Section sums of the SKR98 direct layout. SummenLeeren clears only the set that belongs
        /// to the active mode, so the sets of the other modes keep their default zero.
        /// </summary>
        public decimal SummedKapitalSKR98Inversiones;
        public decimal SummedKapitalSKR98Obligaciones;
        public decimal SummedKapitalSKR98OtrosActivos;
        public decimal SummedKapitalSKR98OtrosRecaudos;
        public decimal SummedKapitalSKR98Pago;
        public decimal SummedKapitalSKR98Propiedad;
        public decimal SummedKapitalSKR98SaldoEfectivoFinal;
        public decimal SummedKapitalSKR98SaldoEfectivoInicial;
        /// <summary>
        /// Section sums of the SKR98 indirect layout. Section 3 takes the single account 480826,
        /// which is present only because Collector adds per-account rows for this mode.
        /// </summary>
        public decimal SummeiKapitalSKR98CuentasCobrar;
        public decimal SummeiKapitalSKR98CuentasOtrosPagar;
        public decimal SummeiKapitalSKR98CuentasPagar;
        public decimal SummeiKapitalSKR98Gastos;
        public decimal SummeiKapitalSKR98Impuestos;
        public decimal SummeiKapitalSKR98Ingresos;
        public decimal SummeiKapitalSKR98Inventarios;
        public decimal SummeiKapitalSKR98Inversiones;
        public decimal SummeiKapitalSKR98Obligaciones;
        public decimal SummeiKapitalSKR98OtrosActivos;
        public decimal SummeiKapitalSKR98OtrosRecaudos;
        public decimal SummeiKapitalSKR98Resultados;
        public decimal SummeiKapitalSKR98Saldo;
        #endregion

        /// <summary>
        /// Initialized the object with Searchfilter
        /// </summary>
        public Kapitalfluss_Kolumbien(string Jahr, string Vorjahr,
                                      Int32 PeriodeVon, Int32 PeriodeBis,
                                      Int32 PeriodeVonVorher, Int32 PeriodeBisVorher, 
                                      FiBuModul.Base.AuswertungsBereich Bereich, Boolean NullwerteUnterdrücken,Boolean SKR98Eingestellt, Boolean Direkt)
        {
            // The label is built in two steps so both years share the six-character "Saldo "
            // prefix that the heading-row Substring(6,4) calls count on.
            bezeichnungJahr = "Saldo ";
            bezeichnungVorjahr = "Saldo ";
            
            bezeichnungJahr += Jahr;
            bezeichnungVorjahr += Vorjahr;
            bereich = Bereich;
            periodeVon = PeriodeVon;
            periodeBis = PeriodeBis;
            periodeVonVorher = PeriodeVonVorher;
            periodeBisVorher = PeriodeBisVorher;
            // The flag is stored inverted: leerPositionen true means zero-value rows are kept.
            leerPositionen = !NullwerteUnterdrücken;
            skr98eingestellt = SKR98Eingestellt;
            direkt = Direkt;
            // Every value the constructor stores must be set before this call, because the period
            // bounds, bereich and both mode flags are read inside GetResultDataSet and Collector.
            GetResultDataSet();
        }
        /// <summary>
        /// Format template for dropping a view by name, in MySQL-style DROP VIEW IF EXISTS syntax.
        /// It is used with "t1" and "t2" before the views are created and again after the result is
        /// read.
        /// </summary>
        string query1 = "DROP VIEW IF EXISTS {0}";
        /// <summary>
        /// SQL text of view t1, prior period, built in Collector. It is kept as a field, so each
        /// Collector call rebuilds it from scratch by plain assignment before appending filters.
        /// </summary>
        string query2 = "";
        /// <summary>
        /// query31 holds the CREATE VIEW text for t2, current period. query32 holds the final
        /// SELECT that joins both views to bilanzaufbau.
        /// </summary>
        string query31 = "";
        string query32 = "";

        /// <summary>
        /// Reads one row per balance position, with columns in a fixed order: prior saldo, current
        /// saldo, position number and upper-case description. FillDataRow reads them by index. It
        /// first checks the view right, then builds t1 over the prior period and t2 over the
        /// current period, each grouping SUM(fpUmsatzhaben - fpUmsatzsoll) by bilanzaufbau.Nummer.
        /// It then selects through query32 and drops both views again. Invalid period bounds or a
        /// missing view right end in ApplicationException before any balance is read.
        /// </summary>
        private DatabaseLibrary.ZephirDataTable Collector()
        {
            // The views t1 and t2 are created in the database, so the user must hold view rights.
            // Otherwise a translated ApplicationException stops the whole report.
            if (!WindowsControlLibrary.Benutzerverwaltung.Rechte.GrantsForViews())
                throw new ApplicationException(WERKZEUG.Translate("Sie besitzen keine Berechtigung zum Erstellen von Views.\r\nBitte wenden Sie sich an ihren Administrator."));
            DatabaseLibrary.DbConnection C = DatabaseLibrary.DbConnection.Current;
            DatabaseLibrary.ZephirDataTable Local_DataTable = null;

            // Dropping first clears views left behind by an earlier run, which would otherwise
            // make the following CREATE VIEW statements fail. IF EXISTS makes the drop harmless
            // when none exist.
            C.nonquery(string.Format( query1,"t1") );
            C.nonquery(string.Format(query1,"t2"));
            
            // t1 sums the prior period per bilanzaufbau.Nummer over unlocked accounts (bSperre=0)
            // of account kind 0. Each account is joined to every position listed in its Bilanz1 to
            // Bilanz4 fields, and only positions with GruppeID0 between 1 and 5 in the active
            // chart count. An account linked to two positions therefore counts in both.
            if (DatabaseLibrary.Base.DatensatzToolkit.IsValidID(periodeVonVorher) && DatabaseLibrary.Base.DatensatzToolkit.IsValidID(periodeBisVorher))
                query2 = "CREATE VIEW t1 AS " +
                    "SELECT SUM(bv.fpUmsatzhaben-bv.fpUmsatzsoll) AS fpSaldo,ba.Nummer FROM buchungsvorgang bv " +
                    "JOIN buchung b ON bv.BuchungID=b.BuchungID " +
                    "JOIN buchungsperiode bp ON bp.PeriodeID=b.PeriodeID " +
                    "JOIN sachkonto s ON s.SachkontoID=bv.KontoID AND s.bSperre=0 AND bv.eKontoArtKonto=0 " +
                    "JOIN bilanzaufbau ba ON " +
                    "ba.BilanzpositionID IN(s.Bilanz1,s.Bilanz2,s.Bilanz3,s.Bilanz4) " +
                    "WHERE s.SKRNummer=" + fibuParam.SKR.ID.ToString() + " AND ba.SKRNummer=" + fibuParam.SKR.ID.ToString() + " " +
                    "AND bp.PeriodeID >=" + periodeVonVorher.ToString() + " AND bp.PeriodeID <=" + periodeBisVorher.ToString() +
                    " AND ba.GruppeID0 BETWEEN 1 AND 5";
            else
                throw new ApplicationException(WERKZEUG.Translate("Bitte wählen Sie einen gültigen Zeitraum aus"));

            // The booking-kind filter has to be appended before GROUP BY, because it extends the
            // WHERE clause. The same three-way choice is repeated for t2 and for the UNION part.
            if (this.bereich == FiBuModul.Base.AuswertungsBereich.Journal)
                query2 += " AND b.eStapelKennzeichen = 1";
            else if (this.bereich == FiBuModul.Base.AuswertungsBereich.Stapel)
                query2 += " AND b.eStapelKennzeichen = 0";
            else
                query2 = query2 ?? "";

            // Grouping by position number yields at most one prior saldo per position, so the LEFT
            // JOIN in query32 matches each bilanzaufbau row at most once through t1.
            query2 = query2 + " GROUP BY ba.Nummer";
            // t1 must exist before query32 runs. It is created here, before t2, and both stay in
            // place until after the result table is built.
            C.nonquery(query2);
            // t2 is built like t1 but over periodeVon to periodeBis, and it names the number
            // column Nummer explicitly so the optional UNION below lines up with it.
            if (DatabaseLibrary.Base.DatensatzToolkit.IsValidID(periodeVon) && DatabaseLibrary.Base.DatensatzToolkit.IsValidID(periodeBis))
                query31 = "CREATE VIEW t2 AS " +
                    "SELECT SUM(bv.fpUmsatzhaben-bv.fpUmsatzsoll) AS fpSaldo,ba.Nummer AS Nummer FROM buchungsvorgang bv " +
                    "JOIN buchung b ON bv.BuchungID=b.BuchungID " +
                    "JOIN buchungsperiode bp ON bp.PeriodeID=b.PeriodeID " +
                    "JOIN sachkonto s ON s.SachkontoID=bv.KontoID AND s.bSperre=0 AND bv.eKontoArtKonto=0 " +
                    "JOIN bilanzaufbau ba ON " +
                    "ba.BilanzpositionID IN(s.Bilanz1,s.Bilanz2,s.Bilanz3,s.Bilanz4) " +
                    "WHERE s.SKRNummer=" + fibuParam.SKR.ID.ToString() + " AND ba.SKRNummer=" + fibuParam.SKR.ID.ToString() + " " +
                    "AND bp.PeriodeID >=" + periodeVon.ToString() + " AND bp.PeriodeID <=" + periodeBis.ToString() +
                    " AND ba.GruppeID0 BETWEEN 1 AND 5";
            else
                throw new ApplicationException(WERKZEUG.Translate("Bitte wählen Sie einen gültigen Zeitraum aus"));

            if (this.bereich == FiBuModul.Base.AuswertungsBereich.Journal)
                query31 += " AND b.eStapelKennzeichen = 1";
            else if (this.bereich == FiBuModul.Base.AuswertungsBereich.Stapel)
                query31 += " AND b.eStapelKennzeichen = 0";
            else
                query31 = query31 ?? "";
            
            // GROUP BY closes the first SELECT here, so the UNION below appends a second, complete
            // SELECT rather than extending this WHERE clause.
            query31 = query31 + " GROUP BY ba.Nummer";


            // For the SKR98 indirect layout, t2 also receives one per-account row for sachkonto
            // number 480826, grouped by s.Nummer, alongside the position rows. That single key is
            // what the SKR98 indirect entry for section 3 reads.
            if (skr98eingestellt && direkt==false)
            {
                query31 = query31 + " UNION "+
                    "SELECT SUM(bv.fpUmsatzhaben-bv.fpUmsatzsoll) AS fpSaldo,s.Nummer AS Nummer FROM buchungsvorgang bv " +
                    "JOIN buchung b ON bv.BuchungID=b.BuchungID " +
                    "JOIN buchungsperiode bp ON bp.PeriodeID=b.PeriodeID " +
                    "JOIN sachkonto s ON s.SachkontoID=bv.KontoID AND s.bSperre=0 AND bv.eKontoArtKonto=0 " +
                    "WHERE s.SKRNummer=" + fibuParam.SKR.ID.ToString() + " AND s.Nummer = 480826 " +
                    "AND bp.PeriodeID >=" + periodeVon.ToString() + " AND bp.PeriodeID <=" + periodeBis.ToString() + " ";

                // The UNION part gets its own booking-kind filter, so both halves of t2 respect
                // bereich in the same way.
                if (this.bereich == FiBuModul.Base.AuswertungsBereich.Journal)
                    query31 += " AND b.eStapelKennzeichen = 1";
                else if (this.bereich == FiBuModul.Base.AuswertungsBereich.Stapel)
                    query31 += " AND b.eStapelKennzeichen = 0";
                else
                    query31 = query31 ?? "";

                // Both halves now have their own GROUP BY. For the SKR98 indirect layout, t2 can
                // therefore contain position numbers and that account number side by side.
                query31 = query31 + " GROUP BY s.Nummer";
            }
            
            // The period check above has already thrown if the current bounds were invalid, so
            // query31 is always a complete CREATE VIEW statement when it runs.
            C.nonquery(query31);
                        
            // The SKR98 indirect variant adds a second SELECT that lists every sachkonto found in
            // t2 with prior value 0. Both variants order by Nummer cast to text, so "12" sorts
            // before "1205", which sorts before "13". FillDataRow relies on this order: a
            // two-digit group row must already be in dictSK before its four-digit children add to
            // it.
            if (skr98eingestellt && direkt == false)
                  query32 = "(SELECT IFNULL(t1.fpSaldo,0) AS fpSaldoVorJahr1,IFNULL(t2.fpSaldo,0) AS fpSaldoAktJahr2,ba.Nummer as Nummer,UPPER(ba.aBezeichnung) FROM bilanzaufbau ba LEFT JOIN t1 ON t1.Nummer=ba.Nummer LEFT JOIN t2 ON t2.Nummer=ba.Nummer LEFT JOIN sachkonto s ON t2.Nummer=s.Nummer AND s.SKRNummer=98 WHERE ba.SKRNummer=" + fibuParam.SKR.ID.ToString() + " AND ba.GruppeID0 BETWEEN 1 AND 5) UNION (SELECT 0 AS fpSaldoVorJahr1,IFNULL(t2.fpSaldo,0) AS fpSaldoAktJahr2,s.Nummer AS Nummer, UPPER(s.aBezeichnung) FROM sachkonto s JOIN t2 ON t2.Nummer=s.Nummer AND s.SKRNummer=" + fibuParam.SKR.ID.ToString() + ") ORDER BY CAST(Nummer AS CHAR(10)) ASC";
            else
                query32 = "SELECT IFNULL(t1.fpSaldo,0) AS fpSaldoVorJahr1,IFNULL(t2.fpSaldo,0) AS fpSaldoAktJahr2,ba.Nummer as Nummer,UPPER(ba.aBezeichnung) FROM bilanzaufbau ba LEFT JOIN t1 ON t1.Nummer=ba.Nummer LEFT JOIN t2 ON t2.Nummer=ba.Nummer WHERE ba.SKRNummer=" + fibuParam.SKR.ID.ToString() + " AND ba.GruppeID0 BETWEEN 1 AND 5 ORDER BY CAST(ba.Nummer AS CHAR(10)) ASC";



            // The result table is built before the drops below. Its column order (prior, current,
            // number, description) is the index order FillDataRow reads.
            Local_DataTable = new DatabaseLibrary.ZephirDataTable(C, query32);            
            // The views are removed again so the next report, in this session or another, starts
            // without leftovers.
            C.nonquery(string.Format(query1, "t1"));
            C.nonquery(string.Format(query1, "t2"));


            // The caller receives the result table. An empty result simply leads to an empty
            // dictSK, and only heading rows are produced later.
            return Local_DataTable;
        }

        /// <summary>
        /// Turns each result row into up to two detached rows, one per period, and keeps them in
        /// dictSK: current under +Nummer, prior under -Nummer. The first row for a key wins, and
        /// later duplicates are ignored. For numbers of four or more characters it also adds the
        /// row's value onto its two-digit group row when the mode's prefix list names that group.
        /// Groups that still total zero are finally removed when zero values are suppressed.
        /// </summary>
        private void FillDataRow(DatabaseLibrary.ZephirDataTable ZDT)
        { 
            try
            {
                DataRow drJahr, drVorJahr;
                //vorgegebene Struktur wird nur gefülllt,füllt nicht alles aus der ZDT
                decimal wertVorJahr = 0;
                decimal wertJahr = 0;
                string Nummer;
                Int32 typ;
                SKValues myskValues;
              
                // ZDT is walked once from First until EOF. Each branch that finishes a row has to
                // call Next, or the loop would not advance.
                ZDT.First();
                while (!ZDT.EOF)
                {
                    // Column 0 is the prior saldo and column 1 the current saldo. The query's
                    // IFNULL turns positions without bookings into 0 instead of null.
                    wertVorJahr = ZDT.GetDecimal(0);
                    wertJahr = ZDT.GetDecimal(1);
                    // The number is read twice: as a string, so its length decides group versus
                    // detail and its first two characters give the group, and as an integer for
                    // the dictionary key and dcNummer.
                    Nummer = ZDT.GetString(2);
                    typ = ZDT.GetInt32(2);
                        
                    // With zero suppression, a position of four or more characters that is zero in
                    // both periods is skipped completely, so it can never reach dictSK or a group
                    // total. Shorter group numbers go on to the checks below.
                    if (wertVorJahr == 0 && wertJahr == 0 && Nummer.Length >= 4 && leerPositionen == false) 
                    {
                        ZDT.Next();
                        continue;
                    }
                    
                    // The prior-period row is built when zeros are shown, when its value is
                    // non-zero, or when the number has fewer than three characters. A
                    // three-character number with a zero prior value therefore gets no prior row.
                    if (leerPositionen == true || (leerPositionen == false && (wertVorJahr != 0 || Nummer.Length < 3)))
                    {
                            drVorJahr = dt.NewRow();
                            drVorJahr[dcWert] = wertVorJahr;
                            drVorJahr[dcTyp] = 2;
                            drVorJahr[dcNummer] = typ;
                            drVorJahr[dcBezeichnung] = NumberCleaner(ZDT.GetString(3));
                            drVorJahr[dcJahr] = bezeichnungVorjahr;
                        // Storing in dictSK uses a looser length bound (fewer than four
                        // characters) than building the row. Only rows that pass both tests are
                        // kept, since a row outside this block is thrown away.
                        if ((leerPositionen==false && (wertVorJahr != 0 || Nummer.Length < 4))||leerPositionen==true)
                        {
                            // Prior rows go under the negated number: position 1305 is stored at
                            // -1305. If the key is already present, the row is neither stored nor
                            // added to any group.
                            if (!dictSK.TryGetValue(typ * -1, out myskValues))
                           {
                                dictSK.Add(typ * -1 , new SKValues(wertVorJahr, bezeichnungVorjahr, drVorJahr,false));
                                // Only numbers with four or more characters are children. Their
                                // value is added to the group whose number is the first two
                                // characters, e.g. 1310 adds to group 12 only if prefix "12" is
                                // listed, and 1310 adds nothing to 13 unless "13" is listed for
                                // this mode and period.
                                if (Nummer.Length >= 4) //nur Summen werden beachted
                                {
                                    // Going through int and back to string normalises the prefix,
                                    // so the comparison uses the same text form the prefix lists
                                    // use.
                                    int SummeNummer = Convert.ToInt32(Nummer.Substring(0, 2));
                                    String Summe = SummeNummer.ToString();
                                    
                                    // The prefix lists differ by chart, layout and period. Only
                                    // groups named here carry child totals, so a layout entry that
                                    // reads a two-digit key sees the summed value only for listed
                                    // prefixes.
                                    if (skr98eingestellt)  
                                    {  
                                        if (direkt == false)
                                        {
                                              // The group is read as dictSK[SummeNummer * -1], so
                                              // it must already be stored. The text ordering from
                                              // Collector places it before its children. Example:
                                              // prior group -12 holds 0, then children 1205 (40)
                                              // and 1210 (60) arrive, and group -12 ends at 100.
                                              if (Summe == "12" || Summe == "14" || Summe == "15" || Summe == "24" || Summe == "25")
                                                dictSK[SummeNummer * -1].Datensatz[dcWert] = Convert.ToDecimal(dictSK[SummeNummer * -1].Datensatz[dcWert]) + wertVorJahr;
                                        }
                                        else
                                        {
                                               if (Summe == "12" || Summe == "48")
                                               dictSK[SummeNummer * -1].Datensatz[dcWert] = Convert.ToDecimal(dictSK[SummeNummer * -1].Datensatz[dcWert]) + wertVorJahr;

                                        }
                                    }
                                    else
                                    {
                                        // For SKR97 both layouts use the same prior-period prefix
                                        // list, unlike the current period, where the direct list
                                        // adds 41 and 13 and the indirect list adds 53.
                                        if (direkt == false) 
                                        {
                                            if (Summe == "22" || Summe == "23" || Summe == "24" || Summe == "25" || Summe == "28" || Summe == "12" || Summe == "15" || Summe == "18" || Summe == "19" || Summe == "21")
                                                dictSK[SummeNummer * -1].Datensatz[dcWert] = Convert.ToDecimal(dictSK[SummeNummer * -1].Datensatz[dcWert]) + wertVorJahr;
                                        }
                                        else
                                        {
                                            if(Summe=="22" || Summe=="23" || Summe=="24" || Summe=="25" ||Summe=="28"|| Summe =="12" || Summe== "15" || Summe == "18" || Summe == "19" || Summe == "21")
                                                dictSK[SummeNummer * -1].Datensatz[dcWert] = Convert.ToDecimal(dictSK[SummeNummer * -1].Datensatz[dcWert]) + wertVorJahr;
                                        }
                                    } 

                                }
                            }
                        }

                    }
                    //Für das akt. Jahr muss ein oder sein, da beim ersten Durchlauf wertVorJahr bereits gesetzt werden kann, aber beim aktuellen Wert nicht
                    if (leerPositionen == true || leerPositionen == false && (wertJahr != 0 || Nummer.Length < 3))
                    {
                        // The current-period row is built like the prior one but with the current
                        // value and bezeichnungJahr. Both may exist for the same position, under
                        // opposite keys.
                        drJahr = dt.NewRow();
                        drJahr[dcWert] = wertJahr;
                        drJahr[dcTyp] = 2;
                        drJahr[dcNummer] = typ;
                        drJahr[dcBezeichnung] = NumberCleaner(ZDT.GetString(3));
                        drJahr[dcJahr] = bezeichnungJahr;

                        // The keep-in-dictionary test mirrors the prior-period one, so a
                        // four-digit position with a zero current value is dropped here even if
                        // its prior value was kept.
                        if ((leerPositionen == false && (wertJahr != 0 || Nummer.Length < 4)) || leerPositionen == true)
                        {
                            // Current rows use the positive number as key. A second result row
                            // with the same number, such as a union row, leaves the first one and
                            // any group totals unchanged.
                            if (!dictSK.TryGetValue(typ, out myskValues))
                            {
                                dictSK.Add(typ , new SKValues(wertJahr, bezeichnungJahr, drJahr, true));
                                // Group totals for the current period are added to
                                // dictSK[SummeNummer]. The row already has to be there, which the
                                // text ordering provides for position groups.
                                if (Nummer.Length >= 4)//nur Summen werden beachted
                                {
                                    int SummeNummer = Convert.ToInt32(Nummer.Substring(0, 2));
                                    String Summe = SummeNummer.ToString();

                                    // For SKR98, the account 480826 from the UNION has prefix 48.
                                    // It joins group 48 only in the direct lists, and that UNION
                                    // row is produced only for the indirect layout.
                                    if (skr98eingestellt)
                                    {                                        
                                        
                                        if (direkt == false)
                                        {
                                            // The SKR98 indirect current list adds 53 to the prior
                                            // list. The group row 53 read by the section-2 entry
                                            // then carries its children's total.
                                            if(Summe=="12" || Summe=="14" || Summe=="15" || Summe =="24" || Summe == "25" || Summe=="53")
                                                dictSK[SummeNummer].Datensatz[dcWert] = Convert.ToDecimal(dictSK[SummeNummer].Datensatz[dcWert]) + wertJahr;
                                        }
                                        else
                                        {
                                            if(Summe=="12" || Summe=="48")
                                                dictSK[SummeNummer].Datensatz[dcWert] = Convert.ToDecimal(dictSK[SummeNummer].Datensatz[dcWert]) + wertJahr;
                                        }
                                    } 
                                    else
                                    {
                                        // The SKR97 indirect current list covers 53, 31 and 11
                                        // besides the balance groups. Each listed group's row
                                        // value is its own saldo plus every listed child passing
                                        // the filters.
                                        if (direkt == false)
                                        {
                                            if (Summe == "53" || Summe == "22" || Summe == "23" || Summe == "24" || Summe == "25" || Summe == "28" || Summe == "12" || Summe == "15" || Summe == "18" || Summe == "19" || Summe == "21" || Summe == "31" || Summe == "11")
                                                dictSK[SummeNummer].Datensatz[dcWert] = Convert.ToDecimal(dictSK[SummeNummer].Datensatz[dcWert]) + wertJahr;

                                        }
                                        else
                                        {
                                            // The SKR97 direct current list includes 41 and 13,
                                            // the two-digit keys the section-2 and section-4
                                            // entries read, so those group rows show their
                                            // children's totals.
                                            if (Summe == "41" || Summe == "13" || Summe == "22" || Summe == "23" || Summe == "24" || Summe == "25" || Summe == "28" || Summe == "12" || Summe == "15" || Summe == "18" || Summe == "19" || Summe == "21" || Summe == "31" || Summe == "11")
                                                dictSK[SummeNummer].Datensatz[dcWert] = Convert.ToDecimal(dictSK[SummeNummer].Datensatz[dcWert]) + wertJahr;
                                        }

                                    } 
                                }
                            }
                        }
                    }
                    // Advancing here covers every row that was not skipped at the top, whether or
                    // not it produced any stored row.
                    ZDT.Next();
                }

                // 0-Wert Konten bei unterdrückten Nullwerten löschen
                List<int> kontoliste = new List<int>();
                // Only two-digit group rows are candidates: dcNummer between 10 and 99. The value
                // is converted to Int64, which rounds to a whole number, so a group totalling 0.4
                // counts as zero and is removed when suppression is on.
                foreach (KeyValuePair<int, SKValues> dic in dictSK)
                {
                    if (leerPositionen == false && dic.Value.Datensatz[dcNummer].ToString().Length == 2
                        && Convert.ToInt64(dic.Value.Datensatz[dcWert]) == 0 && Convert.ToInt64(dic.Value.Datensatz[dcWert]) == 0)
                    {
                        kontoliste.Add(dic.Key);
                    }
                }
                // Keys are collected first and removed afterwards, because removing from a
                // Dictionary while a foreach runs over it throws InvalidOperationException.
                for (int x = 0; x < kontoliste.Count; x++)
                {
                    dictSK.Remove(kontoliste[x]);
                }
            }
            catch (Exception exc)
            {
                throw exc;
            }
        
        }

        /// <summary>
        /// Runs once from the constructor. It prepares dt, fills dictSK through Collector and
        /// FillDataRow, then walks one of four layout tables. For each detail entry, positions 0
        /// and 1 set the sign source and the add flag, then up to two number positions are looked
        /// up. A number below 1000 is a single group key, while a number of 1000 or more starts an
        /// inclusive range. Each match is copied into dt, and a range match also adds to the
        /// section sum named in position 5. A single-number entry emits that section's heading row.
        /// </summary>
        public void GetResultDataSet()
        {
            // fibuParam is loaded before Collector because the SQL built there embeds
            // fibuParam.SKR.ID.
            fibuParam = FiBuModul.FiBuEinrichtung.FiBuParameter.GetFibuParameter();
            // The column order of dt is Typ, Nummer, Bezeichnung, Jahr, Wert, which differs from
            // the declaration order above. Rows are filled by column object, not by position.
            DS.Tables.Add(dt);
            dt.Columns.Add(dcTyp);
            dt.Columns.Add(dcNummer);
            dt.Columns.Add(dcBezeichnung);
            dt.Columns.Add(dcJahr);
            dt.Columns.Add(dcWert);

            DatabaseLibrary.DbConnection C = DatabaseLibrary.DbConnection.Current;
            // Both stores are emptied before filling, so rows and keys come only from this run's
            // query.
            dt.Rows.Clear();
            dictSK.Clear();

            // The section sums are only ever increased with +=, so they are zeroed before the
            // walk. Otherwise heading rows would include totals from an earlier computation.
            SummenLeeren();          
            // Collector has to finish, and drop its views, before FillDataRow reads the result.
            DatabaseLibrary.ZephirDataTable ZDT = Collector();//wird nur  einmal aufgerufen!!!
            FillDataRow(ZDT); //generate and fill all DataRows with values

            try
            {
                // The four layout walks share one pattern but differ in tables, sum fields and,
                // for indirect layouts, the difference flag in position 6.
                if (skr98eingestellt)
                {   
                    //variables to check negativity and result of each line
                    Boolean firstLine;
                    Boolean addValue;
                    Boolean firstNull;
                    // changesign is declared once for both SKR98 walks, but the first element of
                    // every detail entry sets it again, so no value carries over between entries.
                    Boolean changesign = false;
                    // In the SKR98 direct walk, entries never carry a difference flag. Each value
                    // is taken from one period, chosen by changesign, and negated when addValue is
                    // false.
                    if (direkt == true) //SKR98 Direkt
                    {                        
                        // Entries are processed strictly in list order. Detail entries of section
                        // n come before the single-number entry {n}, so each heading row is
                        // written after its details, with a sum that is already complete.
                        foreach (List<int> Ls in liliKapitalDirekt_KolumbienSKR98)
                        {
                            // The three flags reset per entry: the first element fixes the period,
                            // the second the sign, and every later element is a number to look up.
                            firstLine = true;
                            addValue = false;
                            firstNull = true;
                            
                            #region direktText
                            // A single-number entry is a heading. Its number indexes the text
                            // list, whose element 0 is an empty placeholder so numbers 1 to 9 line
                            // up, and picks the matching running sum as the row value.
                            if (Ls.Count == 1) //only the Texts are used
                            {
                                DataRow dr = dt.NewRow();
                                // Example: entry {2} shows SummedKapitalSKR98Efectivo. That sum
                                // holds the total of the range rows from entries with 2 in
                                // position 5, here 4200..4299, 4300..4391, 4395, 1316..1317 and
                                // the others above, after sign handling.
                                if(Ls[0]==1)
                                    dr[dcWert] = SummedKapitalSKR98SaldoEfectivoInicial;            //Kontrollvariable
                                else if(Ls[0]==2)
                                    dr[dcWert] = SummedKapitalSKR98Efectivo;                       // Kontrollvariable
                                else if (Ls[0] == 3)
                                    dr[dcWert] = SummedKapitalSKR98OtrosActivos;                  //Kontrollvariable
                                else if (Ls[0] == 4)
                                    dr[dcWert] = SummedKapitalSKR98Pago;                         //Kontrollvariable
                                else if (Ls[0] == 5)
                                    dr[dcWert] = SummedKapitalSKR98Propiedad;                   //Kontrollvariable
                                else if (Ls[0] == 6)
                                    dr[dcWert] = SummedKapitalSKR98Inversiones;                //Kontrollvariable
                                else if(Ls[0]==7)
                                    dr[dcWert] = SummedKapitalSKR98Obligaciones;              //Kontrollvariable
                                else if(Ls[0]==8)
                                    dr[dcWert] = SummedKapitalSKR98OtrosRecaudos;            //Kontrollvariable
                                else if(Ls[0]==9)
                                    dr[dcWert] = SummedKapitalSKR98SaldoEfectivoFinal;      //Kontrollvariable
                                // Heading rows carry Nummer 0 and Typ 1 and leave dcJahr unset,
                                // which separates them from the copied detail rows.
                                dr[dcNummer] = 0;
                                // Only the first heading appends a year: Substring(6,4) takes the
                                // four characters that follow "Saldo " in bezeichnungVorjahr.
                                if (Ls[0] == 1)
                                {
                                    dr[dcBezeichnung] = liKapitalDirekt_KolumbienSKR98[Ls[0]] + bezeichnungVorjahr.Substring(6,4); 
                                }
                                else
                                     dr[dcBezeichnung] = liKapitalDirekt_KolumbienSKR98[Ls[0]];
                                dr[dcTyp] = 1;
                                dt.Rows.Add(dr);
                                continue;
                            }
                            #endregion

                            //Bereich Variable für Berechnung des Wertes bei List von mehreren Konten
                          
                            /*aufgrund Kompatibilität mit SKR97, müssen die erste 4 Stellen nur berücksichtig werden, deswegen "<4" als Schliefsbedingung*/


                            int i = 0;

                            // i counts processed positions, not list indices. It rises only inside
                            // the guarded block, so once position 3 is skipped as a range end,
                            // every later element is skipped too.
                            foreach (int k in Ls)/* list of accounts*/
                            {
                                // Only positions 0 to 3 are walked. Position 4 is read only as a
                                // second range bound, and position 5 only as the section index.
                                if (i < 4)
                                {
                                    // When position 2 already starts a range, position 3 is its
                                    // end bound and must not be looked up as its own key. Example
                                    // {0,1,1105,1133,0,1}: 1105..1133 is one range, and 1133 is
                                    // not visited a second time.
                                    if (!(i == 3 && Ls[2] >= 1000))
                                    {

                                        // Position 0 picks the period: 0 means changesign, so keys
                                        // are negated and the prior-period row is read, while 1
                                        // reads the current row.
                                        if (firstLine)
                                        {
                                            changesign = k == 0;

                                            firstLine = false;
                                        }
                                        else if (firstNull)
                                        {
                                            // Position 1 is the sign: 1 keeps stored values, and
                                            // any other value (the tables use -1) negates them.
                                            addValue = k == 1;

                                            firstNull = false;
                                        }
                                       
                                        else
                                        {
                                            SKValues myskValues;
                                            // Numbers of four or more digits open a range. Which
                                            // bound closes it depends on where the number sits:
                                            // position 2 ends at position 3, position 3 ends at
                                            // position 4, and a bound below 1000 leaves a single
                                            // key.
                                            if (k >= 1000)
                                            {
                                                // Example {1,1,48,4800,4819,2}: 48 is a group key at
                                                // position 2, and 4800 at position 3 ranges up to
                                                // Ls[4] = 4819. For {1,-1,4395,0,0,2} the bound 0
                                                // leaves maxi at 4395.
                                                int maxi = k;
                                                if (i == 2 && Ls[2] >= 1000 && Ls[3] >= 1000)
                                                    maxi = Ls[3];
                                                else if (i == 3 && Ls[4] >= 1000)
                                                    maxi = Ls[4];


                                                // Every integer in the range is tried. Missing keys
                                                // are skipped silently, so sparse ranges cost only
                                                // dictionary lookups.
                                                for (int x = k; x <= maxi; x++)
                                                {

                                                    // The lookup key takes the sign from changesign:
                                                    // with a first element of 0, account 1105 is read
                                                    // from key -1105, its prior-period row.
                                                    if (dictSK.TryGetValue((changesign == true ? x * -1 : x), out myskValues))
                                                    {
                                                        // The stored row is marked Typ 2 so its copy appears
                                                        // as a detail row, even if it was stored with a
                                                        // different value.
                                                        myskValues.Datensatz[dcTyp] = 2;

                                                        Decimal wert = Convert.ToDecimal(myskValues.Datensatz[dcWert]);
                                                       
                                                        // The negated value is written back into the stored
                                                        // row, so the copy below and any later lookup of the
                                                        // same key show the flipped sign.
                                                        if (addValue == false)
                                                        {
                                                            wert = wert * -1;
                                                            myskValues.Datensatz[dcWert] = wert;
                                                        }
                                                        

                                                        #region inbetween checks
                                                        // Position 5 chooses the section sum. Only range
                                                        // rows reach these sums; two-digit group rows in the
                                                        // branch below are copied without being added.
                                                        if (Ls[5] == 1) // SKR98DirektSaldoinitial
                                                            SummedKapitalSKR98SaldoEfectivoInicial = SummedKapitalSKR98SaldoEfectivoInicial + wert;

                                                        else if (Ls[5] == 2) //SKR98DirektEfectivo
                                                            SummedKapitalSKR98Efectivo = SummedKapitalSKR98Efectivo + wert;

                                                        else if (Ls[5] == 3)//SKR98DirektOtrosActivos 
                                                            SummedKapitalSKR98OtrosActivos = SummedKapitalSKR98OtrosActivos + wert;
                                                        else if (Ls[5] == 4)//SKR98Pago 
                                                            SummedKapitalSKR98Pago = SummedKapitalSKR98Pago + wert;

                                                        else if (Ls[5] == 5)//SKR98Propiedad 
                                                          SummedKapitalSKR98Propiedad = SummedKapitalSKR98Propiedad + wert;
                                                        
                                                        else if (Ls[5] == 6)//SKR98Inversiones 
                                                            SummedKapitalSKR98Inversiones = SummedKapitalSKR98Inversiones + wert;
                                                        
                                                        else if (Ls[5] == 7)//SKR98Obligaciones 
                                                            SummedKapitalSKR98Obligaciones = SummedKapitalSKR98Obligaciones + wert;
                                                        
                                                        else if (Ls[5] == 8)//SKR98OtrosRecaudos 
                                                            SummedKapitalSKR98OtrosRecaudos = SummedKapitalSKR98OtrosRecaudos + wert;
                                                        
                                                         else if(Ls[5]==9)//SKR98Saldofinal
                                                            SummedKapitalSKR98SaldoEfectivoFinal = SummedKapitalSKR98SaldoEfectivoFinal + wert;
                                                        #endregion

                                                        // A copy is added instead of the stored row. A
                                                        // stored row can then be emitted under several
                                                        // entries, while the row in dictSK stays detached.
                                                        DataRow dr = ZeileKopieren(myskValues.Datensatz);
                                                        dt.Rows.Add(dr);
                                                    }
                                                }
                                            }
                                            else if (dictSK.TryGetValue((changesign == true ? k * -1 : k), out myskValues))
                                            {
                                                String Nummer = k.ToString();

                                                
                                                DataRow dr = null;
                                                // Two-digit group rows get a fresh description
                                                // looked up in bilanzaufbau by number for the active
                                                // chart and cleaned. Range rows keep the text they
                                                // received in FillDataRow.
                                                myskValues.Datensatz[dcBezeichnung] = NumberCleaner(C.gettext("SELECT UPPER(aBezeichnung) FROM bilanzaufbau WHERE SKRNummer=" + fibuParam.SKR.ID.ToString() + " AND Nummer=" + Nummer));
                                                myskValues.Datensatz[dcTyp] = 2; // Detailposition                                 
                                                myskValues.Datensatz[dcNummer] = k;

                                                // For groups 10..99 the sign flip is done here.
                                                // Example {1,-1,12,1221,1238,6}: a stored group 12
                                                // of 500 becomes -500 in the stored row and in its
                                                // copy.
                                                if (k >= 10 && k <= 99 && addValue == false)
                                                    myskValues.Datensatz[dcWert] = Convert.ToDecimal(myskValues.Datensatz[dcWert]) * -1;
                                                dr = ZeileKopieren(myskValues.Datensatz);
                                                     dt.Rows.Add(dr);
                                            }
                                        }
                                        i++;
                                    }
                                }
                            }
                        }
                    }
                    else  //indirekt
                    {
                        // The SKR98 indirect walk reads the seven-element entries. Position 6 set
                        // to 1 switches numbers from position 2 on into difference mode, which
                        // combines both periods of each key.
                        foreach (List<int> Ls in liliKapitalIndirekt_KolumbienSKR98)
                        {
                            firstLine = true;
                            addValue = false;
                            firstNull = true;

                            #region indirektText
                            // Heading rows here use the indirect texts and Summei sums. Example:
                            // entry {4} shows SummeiKapitalSKR98CuentasCobrar, the difference
                            // totals of 1316..1387 and 1415..1477 from the two entries above it.
                            if (Ls.Count == 1)
                            {
                                DataRow dr = dt.NewRow();
                                

                                if (Ls[0] == 1)
                                    dr[dcWert] = SummeiKapitalSKR98Resultados;
                                else if(Ls[0]==2)
                                    dr[dcWert] = SummeiKapitalSKR98Gastos;
                                else if(Ls[0]==3)
                                    dr[dcWert] = SummeiKapitalSKR98Ingresos;
                                else if (Ls[0] == 4)
                                    dr[dcWert] = SummeiKapitalSKR98CuentasCobrar;
                                else if (Ls[0] == 5)
                                    dr[dcWert] = SummeiKapitalSKR98OtrosActivos;
                                else if(Ls[0]==6)
                                    dr[dcWert] = SummeiKapitalSKR98Inventarios;
                                else if(Ls[0]==7)
                                    dr[dcWert] = SummeiKapitalSKR98CuentasPagar;
                                else if(Ls[0]==8)
                                    dr[dcWert] = SummeiKapitalSKR98Impuestos;
                                else if(Ls[0]==9)
                                    dr[dcWert] = SummeiKapitalSKR98CuentasOtrosPagar;
                                else if(Ls[0]==10)
                                    dr[dcWert] = SummeiKapitalSKR98Inversiones;
                                else if(Ls[0]==11)
                                    dr[dcWert] = SummeiKapitalSKR98Obligaciones;
                                else if(Ls[0]==12)
                                    dr[dcWert] = SummeiKapitalSKR98OtrosRecaudos;
                                else if(Ls[0]==13)
                                    dr[dcWert] = SummeiKapitalSKR98Saldo;
                                // As in the direct walk, headings get Nummer 0 and Typ 1, and only
                                // heading 1 has the prior year appended.
                                dr[dcNummer] = 0;
                                if (Ls[0] == 1)
                                {
                                    dr[dcBezeichnung] = liKapitalIndirekt_KolumbienSKR98[Ls[0]] + bezeichnungVorjahr.Substring(6,4);
                                }
                                else
                                    dr[dcBezeichnung] = liKapitalIndirekt_KolumbienSKR98[Ls[0]];
                                dr[dcTyp] = 1;
                                dt.Rows.Add(dr);
                                continue;
                            }
                            #endregion

                            // just the 4 first positions are accepted, because of the SKR53 has only 4 digits
                            int i = 0;
                            // Same position rules as the direct walk: positions 0 and 1 set the
                            // flags, positions 2 and 3 are keys or range starts, and later
                            // positions are only bounds and indexes.
                            foreach (int k in Ls)
                            {
                                // diff resets for every element, but the flag changes it causes
                                // below stay for the rest of the entry.
                                Boolean diff = false;
                                if (i < 4)
                                {
                                    if (!(i == 3 && Ls[2] >= 1000))
                                    {

                                        if (firstLine)
                                        {
                                            changesign = k == 0;

                                            firstLine = false;
                                        }
                                        else if (firstNull)
                                        {
                                            addValue = k == 1;

                                            firstNull = false;
                                        }
                                        else
                                        {
                                            // Difference mode forces the current-period key and
                                            // keeps signs, so changesign and addValue from
                                            // positions 0 and 1 are overridden for the remaining
                                            // numbers of this entry.
                                            diff = Ls[6] == 1;
                                            if (diff == true)
                                            {
                                                changesign = false;
                                                addValue = true;
                                            }
                                            SKValues myskValues;
                                            SKValues myVorJSKValues;
                                            if (k >= 1000)
                                            {
                                                int maxi = k;
                                                if (i == 2 && Ls[2] >= 1000 && Ls[3] >= 1000)
                                                    maxi = Ls[3];
                                                else if (i == 3 && Ls[4] >= 1000)
                                                    maxi = Ls[4];


                                                // Each account in the range gets one detail row. In
                                                // difference mode its value combines the current row
                                                // and the prior row of the same number.
                                                for (int x = k; x <= maxi; x++)
                                                {
                                                    Decimal wert = 0;
                                                    // The result is current minus the negated prior
                                                    // value, which equals current plus stored prior.
                                                    // Example: current 500 and stored prior 300 give
                                                    // wertVorJahr -300 and wert 800.
                                                    if (diff == true)
                                                    {
                                                        Decimal wertAktJahr = 0;
                                                        Decimal wertVorJahr = 0;
                                                        
                                                            // If the current key is missing, TryGetValue leaves
                                                            // myskValues null. The account then adds nothing and
                                                            // emits no row, even when a prior row exists.
                                                            if (dictSK.TryGetValue(x, out myskValues))
                                                            {
                                                                    myskValues.Datensatz[dcTyp] = 2;
                                                                    wertAktJahr = Convert.ToDecimal(myskValues.Datensatz[dcWert]);
                                                               
                                                            }
                                                            // The prior row is only read here. It is marked Typ
                                                            // 2 but never copied, and its own value stays
                                                            // unchanged.
                                                            if (myskValues != null)
                                                            {
                                                                if (dictSK.TryGetValue(x * -1, out myVorJSKValues))
                                                                {
                                                                    myVorJSKValues.Datensatz[dcTyp] = 2;
                                                                    wertVorJahr = Convert.ToDecimal(myVorJSKValues.Datensatz[dcWert]);
                                                                    wertVorJahr = wertVorJahr * -1;
                                                                }
                                                                // The combined value and a "Saldo current - Saldo
                                                                // prior" label are written into the current row, so
                                                                // a later lookup of this key sees the combined
                                                                // value.
                                                                wert = wertAktJahr - wertVorJahr;
                                                                myskValues.Datensatz[dcWert] = wert;
                                                                    myskValues.Datensatz[dcJahr] = bezeichnungJahr + " - " + bezeichnungVorjahr;
                                                            }

                                                    }
                                                    else
                                                    {
                                                        // Without the difference flag, the range works as in
                                                        // the direct walk: one period chosen by changesign,
                                                        // negated and written back when addValue is false.
                                                        if (dictSK.TryGetValue((changesign == true ? x * -1 : x), out myskValues))
                                                        {
                                                            myskValues.Datensatz[dcTyp] = 2;

                                                            wert = Convert.ToDecimal(myskValues.Datensatz[dcWert]);

                                                            if (addValue == false)
                                                            {
                                                                wert = wert * -1;
                                                                myskValues.Datensatz[dcWert] = wert;
                                                            }
                                                        }

                                                    }

                                                    #region inbetweenchecks
                                                    // The section sum takes wert only when a row was
                                                    // found. For a missing key, myskValues is null and
                                                    // wert stays 0 either way.
                                                    if (myskValues != null)
                                                    {
                                                        if (Ls[5] == 1)
                                                            SummeiKapitalSKR98Resultados = SummeiKapitalSKR98Resultados + wert;
                                                        else if (Ls[5] == 2)
                                                            SummeiKapitalSKR98Gastos = SummeiKapitalSKR98Gastos + wert;
                                                        else if (Ls[5] == 3)
                                                            SummeiKapitalSKR98Ingresos = SummeiKapitalSKR98Ingresos + wert;
                                                        else if (Ls[5] == 4)
                                                            SummeiKapitalSKR98CuentasCobrar = SummeiKapitalSKR98CuentasCobrar + wert;
                                                        else if (Ls[5] == 5)
                                                            SummeiKapitalSKR98OtrosActivos = SummeiKapitalSKR98OtrosActivos + wert;
                                                        else if (Ls[5] == 6)
                                                            SummeiKapitalSKR98Inventarios = SummeiKapitalSKR98Inventarios + wert;
                                                        else if (Ls[5] == 7)
                                                            SummeiKapitalSKR98CuentasPagar = SummeiKapitalSKR98CuentasPagar + wert;
                                                        else if (Ls[5] == 8)
                                                            SummeiKapitalSKR98Impuestos = SummeiKapitalSKR98Impuestos + wert;
                                                        else if (Ls[5] == 9)
                                                            SummeiKapitalSKR98CuentasOtrosPagar = SummeiKapitalSKR98CuentasOtrosPagar + wert;
                                                        else if (Ls[5] == 10)
                                                            SummeiKapitalSKR98Inversiones = SummeiKapitalSKR98Inversiones + wert;
                                                        else if (Ls[5] == 11)
                                                            SummeiKapitalSKR98Obligaciones = SummeiKapitalSKR98Obligaciones + wert;
                                                        else if (Ls[5] == 12)
                                                            SummeiKapitalSKR98OtrosRecaudos = SummeiKapitalSKR98OtrosRecaudos + wert;
                                                        else if (Ls[5] == 13)//SKR98Saldofinal
                                                            SummeiKapitalSKR98Saldo = SummeiKapitalSKR98Saldo + wert;

                                                    }
                                                    #endregion

                                                    // Copies go to dt only for found rows, so accounts
                                                    // absent from the query leave no gap rows.
                                                    if (myskValues != null)
                                                   {
                                                        DataRow dr = ZeileKopieren(myskValues.Datensatz);
                                                        dt.Rows.Add(dr);
                                                   }
                                                }
                                            }
                                            else
                                            {
                                                Decimal wert = 0;
                                                // A two-digit key in difference mode reads both
                                                // periods. Example {1,1,1316,1387,0,4,1} never
                                                // reaches this branch, since 1316 is a range start,
                                                // but a group key with flag 1 would.
                                                if (diff == true)
                                                {
                                                    Decimal wertAktJahr = 0;
                                                    Decimal wertVorJahr = 0;

                                                    if (dictSK.TryGetValue(k, out myskValues))
                                                    {
                                                        myskValues.Datensatz[dcTyp] = 2;
                                                        wertAktJahr = Convert.ToDecimal(myskValues.Datensatz[dcWert]);
                                                    }
                                                    // Unlike the range branch, the prior row is looked
                                                    // up even if the current row is missing. It still
                                                    // only contributes when the current row exists.
                                                    if (dictSK.TryGetValue(k * -1, out myVorJSKValues))
                                                        {                                                      
                                                                myVorJSKValues.Datensatz[dcTyp] = 2;
                                                                wertVorJahr = Convert.ToDecimal(myVorJSKValues.Datensatz[dcWert]);
                                                                wertVorJahr = wertVorJahr * -1;
                                                        }
                                                    if (myskValues != null)
                                                    {
                                                        wert = wertAktJahr - wertVorJahr;
                                                        myskValues.Datensatz[dcWert] = wert;
                                                        myskValues.Datensatz[dcJahr] = bezeichnungJahr + " - " + bezeichnungVorjahr;
                                                    }
                                                }
                                                else if (dictSK.TryGetValue((changesign == true ? k * -1 : k), out myskValues))
                                                {
                                                    myskValues.Datensatz[dcTyp] = 2;

                                                    wert = Convert.ToDecimal(myskValues.Datensatz[dcWert]);

                                                    if (addValue == false)
                                                    {
                                                        wert = wert * -1;
                                                        myskValues.Datensatz[dcWert] = wert;
                                                    }
                                                }
                                                // Found group rows get their description from
                                                // bilanzaufbau, Typ 2 and Nummer k before copying.
                                                // Group values here never enter a section sum.
                                                if (myskValues != null)
                                                {
                                                    String Nummer = k.ToString();
                                                    ////////////////Cleaning Nummer Name
                                                    myskValues.Datensatz[dcBezeichnung] = NumberCleaner(C.gettext("SELECT UPPER(aBezeichnung) FROM bilanzaufbau WHERE SKRNummer=" + fibuParam.SKR.ID.ToString() + " AND Nummer=" + Nummer));
                                                    myskValues.Datensatz[dcTyp] = 2; // Detailposition
                                                    // dcNummer is overwritten with the number from the
                                                    // layout entry, which for group keys equals the
                                                    // stored position number.
                                                    myskValues.Datensatz[dcNummer] = k;

                                                    if (k >= 10 && k <= 99 && addValue == false)
                                                        myskValues.Datensatz[dcWert] = Convert.ToDecimal(myskValues.Datensatz[dcWert]) * -1;

                                                    DataRow dr = ZeileKopieren(myskValues.Datensatz);
                                                    dt.Rows.Add(dr);
                                                }
                                            }
                                        }
                                        i++;
                                    }
                                }
                            }
                        }
                    }

                }
                else//SKR97
                {
                    // The SKR97 direct walk follows the same rules as the SKR98 direct walk, over
                    // 18 sections whose texts come from liKapitalDirekt_KolumbienSKR97.
                    if (direkt == true)//SKR97Direkt
                    {
                        // Example {1,-1,13,1305,1399,4}: the current group 13 is negated and
                        // copied, and 1305..1399 current rows are negated and added to Deudores.
                        // The next entry {0,1,13,1305,1399,4} copies the prior rows -13 and
                        // -1305..-1399 unchanged and adds them too.
                        foreach (List<int> Ls in liliKapitalDirekt_KolumbienSKR97)
                        {
                            // In the SKR97 walks all four flags are local to each entry, so an
                            // entry's settings cannot leak into the next one.
                            Boolean firstLine = true;
                            Boolean addValue = false;
                            Boolean firstNull = true;
                            Boolean changesign = false;

                            //Text only generation

                            if (Ls.Count == 1)
                            {
                                // The heading value is the sum section Ls[0] built from the
                                // entries just processed, e.g. {3} shows
                                // SummedKapitalSKR97Devoluciones from keys 4175 and 4275, both
                                // negated.
                                DataRow dr = dt.NewRow();
                                if (Ls[0] == 1)
                                    dr[dcWert] = SummedKapitalSKR97SaldoInitial;    // Kontrollvariable
                                else if (Ls[0] == 2)
                                    dr[dcWert] = SummedKapitalSKR97Ingressos;       //  Kontrollvariable
                                else if (Ls[0] == 3)
                                    dr[dcWert] = SummedKapitalSKR97Devoluciones;     // Kontrollvariable
                                else if (Ls[0] == 4)
                                    dr[dcWert] = SummedKapitalSKR97Deudores;         // Kontrollvariable
                                else if (Ls[0] == 5)
                                    dr[dcWert] = SummedKapitalSKR97Pago;             //Kontrollvariable
                                else if(Ls[0]==6)
                                    dr[dcWert] = SummedKapitalSKR97Cuentas;          //Kontrollvariable
                                else if (Ls[0] == 7)
                                    dr[dcWert] = SummedKapitalSKR97Impuestos;
                                else if (Ls[0] == 8)
                                    dr[dcWert] = SummedKapitalSKR97Beneficios;
                                else if (Ls[0] == 9)
                                    dr[dcWert] = SummedKapitalSKR97Otrospasivos;
                                else if (Ls[0] == 10)
                                    dr[dcWert] = SummedKapitalSKR97Inversiones;
                                else if (Ls[0] == 11)
                                    dr[dcWert] = SummedKapitalSKR97Planta;
                                else if (Ls[0] == 12)
                                    dr[dcWert] = SummedKapitalSKR97OtrosActivos;
                                else if (Ls[0] == 13)
                                    dr[dcWert] = SummedKapitalSKR97Propiedades;
                                else if (Ls[0] == 14)
                                    dr[dcWert] = SummedKapitalSKR97Obligaciones;
                                else if (Ls[0] == 15)
                                    dr[dcWert] = SummedKapitalSKR97Capitaizacion;
                                else if (Ls[0] == 16)
                                    dr[dcWert] = SummedKapitalSKR97Dividendos;
                                else if (Ls[0] == 17)
                                    dr[dcWert] = SummedKapitalSKR97Venta;
                                else if (Ls[0] == 18)
                                    dr[dcWert] = SummedKapitalSKR97SaldoFinal;
                                dr[dcNummer] = 0;
                                if (Ls[0] == 1)
                                {
                                    // The opening heading gets the prior year's four characters,
                                    // as in the SKR98 walks.
                                    dr[dcBezeichnung] = liKapitalDirekt_KolumbienSKR97[Ls[0]]+ bezeichnungVorjahr.Substring(6,4); ;
                                }
                                else
                          
                            
                                    dr[dcBezeichnung] = liKapitalDirekt_KolumbienSKR97[Ls[0]];
                                dr[dcTyp] = 1;
                                dt.Rows.Add(dr);
                                continue;
                            }




                            // Only positions 0 to 3 are walked, as described for the SKR98 direct
                            // walk.
                            int i = 0;
              
                            foreach (int k in Ls)/* list of accounts*/
                            {
                                if (i < 4)
                                {
                                    if (!(i == 3 && Ls[2] >= 1000))
                                    {

                                        if (firstLine)
                                        {
                                            changesign = k == 0;

                                            firstLine = false;
                                        }
                                        else if (firstNull)
                                        {
                                            addValue = k == 1;

                                            firstNull = false;
                                        }
                                        else
                                        {
                                            SKValues myskValues;
                                            // Example {1,1,41,4105,4170,2}: 41 is a group key,
                                            // then 4105 at position 3 takes its bound from Ls[4],
                                            // so 4105..4170 current rows are summed into
                                            // Ingressos.
                                            if (k >= 1000)
                                            {
                                                int maxi = k;
                                                if (i == 2 && Ls[2] >= 1000 && Ls[3] >= 1000)
                                                    maxi = Ls[3];
                                                else if (i == 3 && Ls[4] >= 1000)
                                                    maxi = Ls[4];



                                                // Single-key entries such as {1,-1,2360,0,0,16} give
                                                // maxi = 2360 and visit exactly one key.
                                                for (int x = k; x <= maxi; x++)
                                                {
                                                    // Prior or current period as chosen by position 0.
                                                    // Rows missing in dictSK, for example zero positions
                                                    // dropped under suppression, are skipped and add
                                                    // nothing.
                                                    if (dictSK.TryGetValue((changesign == true ? x * -1 : x), out myskValues))
                                                    {
                                                        myskValues.Datensatz[dcTyp] = 2;

                                                        Decimal wert = Convert.ToDecimal(myskValues.Datensatz[dcWert]);

                                                        if (addValue == false)
                                                        {
                                                            wert = wert * -1;
                                                            myskValues.Datensatz[dcWert] = wert;
                                                        }

                                                        #region SummeSKR97DirektText
                                                        // The section index in position 5 must match the
                                                        // single-number entry that follows, or the total
                                                        // would appear under a different heading.
                                                        if (Ls[5] == 1) // SKR97DirektSaldoinitial
                                                            SummedKapitalSKR97SaldoInitial = SummedKapitalSKR97SaldoInitial + wert;
                                                        else if (Ls[5] == 2) //SKR97DirektIngressos
                                                            SummedKapitalSKR97Ingressos = SummedKapitalSKR97Ingressos + wert;
                                                        else if (Ls[5] == 3)//SKR97DirektDevoluciones 
                                                            SummedKapitalSKR97Devoluciones = SummedKapitalSKR97Devoluciones + wert;
                                                        else if (Ls[5] == 4)//SKR97DirektDeutores 
                                                            SummedKapitalSKR97Deudores = SummedKapitalSKR97Deudores + wert;
                                                        else if (Ls[5] == 5)//SKR97DirektPago 
                                                            SummedKapitalSKR97Pago = SummedKapitalSKR97Pago + wert;
                                                        else if (Ls[5] == 6)//SKR97DirektCuentas 
                                                            SummedKapitalSKR97Cuentas = SummedKapitalSKR97Cuentas + wert;
                                                        else if (Ls[5] == 7)//SKR97DirektImpuestos
                                                            SummedKapitalSKR97Impuestos = SummedKapitalSKR97Impuestos + wert;
                                                        else if (Ls[5] == 8)//SKR97DirektBeneficios 
                                                            SummedKapitalSKR97Beneficios = SummedKapitalSKR97Beneficios + wert;
                                                        else if (Ls[5] == 9)//SKR97DirektOtrosPassivos 
                                                            SummedKapitalSKR97Otrospasivos = SummedKapitalSKR97Otrospasivos + wert;
                                                        else if (Ls[5] == 10)//SKR97DirektInversiones 
                                                            SummedKapitalSKR97Inversiones = SummedKapitalSKR97Inversiones + wert;
                                                        else if (Ls[5] == 11)//SKR97DirektPlanta 
                                                            SummedKapitalSKR97Planta = SummedKapitalSKR97Planta + wert;
                                                        else if (Ls[5] == 12)//SKR97DirektOtrosActivos 
                                                            SummedKapitalSKR97OtrosActivos = SummedKapitalSKR97OtrosActivos + wert;
                                                        else if (Ls[5] == 13)//SKR97DirektPropiedades
                                                            SummedKapitalSKR97Propiedades = SummedKapitalSKR97Propiedades + wert;
                                                        else if (Ls[5] == 14)//SKR97DirektObligaciones 
                                                            SummedKapitalSKR97Obligaciones = SummedKapitalSKR97Obligaciones + wert;
                                                        else if (Ls[5] == 15)//SKR97DirektCapitaizacion 
                                                            SummedKapitalSKR97Capitaizacion = SummedKapitalSKR97Capitaizacion + wert;
                                                        else if (Ls[5] == 16)//SKR97DirektDividendos 
                                                            SummedKapitalSKR97Dividendos = SummedKapitalSKR97Dividendos + wert;
                                                        else if (Ls[5] == 17)// SKR97DirekVenta 
                                                            SummedKapitalSKR97Venta = SummedKapitalSKR97Venta + wert;
                                                        else if (Ls[5] == 18)//SKR97DirektSaldofinal
                                                            SummedKapitalSKR97SaldoFinal = SummedKapitalSKR97SaldoFinal + wert;
                                                        #endregion 

                                                        // Each match adds a copy to dt, directly before the
                                                        // section's heading row in output order.
                                                        DataRow dr = ZeileKopieren(myskValues.Datensatz);
                                                        dt.Rows.Add(dr);
                                                    }
                                                }
                                            }
                                            else if (dictSK.TryGetValue((changesign == true ? k * -1 : k), out myskValues))
                                            {
                                                // Group keys below 1000 land here. The description
                                                // lookup uses the unsigned number even when the
                                                // prior row, key -k, was found.
                                                String Nummer = k.ToString();


                                                DataRow dr = null;
                                                myskValues.Datensatz[dcBezeichnung] = NumberCleaner(C.gettext("SELECT UPPER(aBezeichnung) FROM bilanzaufbau WHERE SKRNummer=" + fibuParam.SKR.ID.ToString() + " AND Nummer=" + Nummer));
                                                myskValues.Datensatz[dcTyp] = 2; // Detailposition                                 
                                                myskValues.Datensatz[dcNummer] = k;

                                                // In the SKR97 direct table, group keys with sign -1
                                                // appear in entries {1,-1,13,...}. Their stored
                                                // group row is negated in place here.
                                                if (k >= 10 && k <= 99 && addValue == false)
                                                    myskValues.Datensatz[dcWert] = Convert.ToDecimal(myskValues.Datensatz[dcWert]) * -1;

                                                dr = ZeileKopieren(myskValues.Datensatz);
                                                dt.Rows.Add(dr);
                                            }
                                        }
                                        i++;
                                    }
                                }
                            }
                        }

                    }
                    else//SKR97 Indirekt
                    {
                        // The SKR97 indirect walk mirrors the SKR98 indirect one over 20 sections.
                        // Most balance-sheet entries set position 6 to 1, so they report the
                        // change between the two periods.
                        foreach (List<int> Ls in liliKapitalIndirekt_KolumbienSKR97)
                        {
                            // Fresh flags per entry, and diff is reset per element below.
                            Boolean firstLine = true;
                            Boolean addValue = false;
                            Boolean firstNull = true;
                            Boolean changesign = false;

                            //Text only generation
                            if (Ls.Count == 1)
                            {
                                DataRow dr = dt.NewRow();
                                
                                
                                // Each heading shows the Summei sum of the same index. Example {5}
                                // shows SummeiKapitalSKR97Inventarios, the difference total of
                                // 1405..1499.
                                if (Ls[0] == 1)
                                    dr[dcWert] = SummeiKapitalSKR97Resultados;
                                else if (Ls[0] == 2)
                                    dr[dcWert] = SummeiKapitalSKR97GastosDepreciaciones;
                                else if (Ls[0] == 3)
                                    dr[dcWert] = SummeiKapitalSKR97Ingresos;
                                else if (Ls[0] == 4)
                                    dr[dcWert] = SummeiKapitalSKR97CuentasCobrar;
                                else if (Ls[0] == 5)
                                    dr[dcWert] = SummeiKapitalSKR97Inventarios;
                                else if (Ls[0] == 6)
                                    dr[dcWert] = SummeiKapitalSKR97GastosPagados;
                                else if (Ls[0] == 7)
                                    dr[dcWert] = SummeiKapitalSKR97Proveedores;
                                else if (Ls[0] == 8)
                                    dr[dcWert] = SummeiKapitalSKR97CuentasPaga;
                                else if (Ls[0] == 9)
                                    dr[dcWert] = SummeiKapitalSKR97Impuestos;
                                else if (Ls[0] == 10)
                                    dr[dcWert] = SummeiKapitalSKR97Beneficios;
                                else if (Ls[0] == 11)
                                    dr[dcWert] = SummeiKapitalSKR97OtrosPassivos;
                                else if (Ls[0] == 12)
                                    dr[dcWert] = SummeiKapitalSKR97Inversiones;
                                else if (Ls[0] == 13)
                                    dr[dcWert] = SummeiKapitalSKR97Planta;
                                else if (Ls[0] == 14)
                                    dr[dcWert] = SummeiKapitalSKR97OtrosActivos;
                                else if (Ls[0] == 15)
                                    dr[dcWert] = SummeiKapitalSKR97Propiedas;
                                else if (Ls[0] == 16)
                                    dr[dcWert] = SummeiKapitalSKR97Obligaciones;
                                else if (Ls[0] == 17)
                                    dr[dcWert] = SummeiKapitalSKR97Capitaizacion;
                                else if (Ls[0] == 18)
                                    dr[dcWert] = SummeiKapitalSKR97Dividendos;
                                else if (Ls[0] == 19)
                                    dr[dcWert] = SummeiKapitalSKR97Venta;
                                else if (Ls[0] == 20)
                                    dr[dcWert] = SummeiKapitalSKR97Saldo;
                                dr[dcNummer] = 0;
                                if (Ls[0] == 1)
                                {
                                    // The first heading appends four characters of the prior-year
                                    // label after the result text.
                                    dr[dcBezeichnung] = liKapitalIndirekt_KolumbienSKR97[Ls[0]] + bezeichnungVorjahr.Substring(6,4);
                                }
                                else
                                    dr[dcBezeichnung] = liKapitalIndirekt_KolumbienSKR97[Ls[0]];
                                dr[dcTyp] = 1;
                                dt.Rows.Add(dr);
                                continue;
                            }


                            // just the 4 first positions are accepted, because of the SKR is only 4 digits
                            int i = 0;
                            foreach (int k in Ls)
                            {
                                // diff is recomputed for each element from position 6 of the
                                // entry.
                                Boolean diff = false;
                                if (i < 4)
                                {
                                    if (!(i == 3 && Ls[2] >= 1000))
                                    {

                                        if (firstLine)
                                        {
                                            changesign = k == 0;

                                            firstLine = false;
                                        }
                                        else if (firstNull)
                                        {
                                            addValue = k == 1;

                                            firstNull = false;

                                        }
                                        else
                                        {
                                            // Example {1,1,1305,1399,0,4,1}: 1305 at position 2
                                            // starts a range up to 1399. Each account there is
                                            // reported as current plus stored prior, and the
                                            // result is added to CuentasCobrar.
                                            diff = Ls[6] == 1;
                                            if (diff == true)
                                            {
                                                changesign = false;
                                                addValue = true;
                                            }
                                            SKValues myskValues;
                                            SKValues myVorJSKValues;
                                            if (k >= 1000)
                                            {
                                                int maxi = k;
                                                if (i == 2 && Ls[2] >= 1000 && Ls[3] >= 1000)
                                                    maxi = Ls[3];
                                                else if (i == 3 && Ls[4] >= 1000)
                                                    maxi = Ls[4];


                                                // The range loop visits each integer between the
                                                // bounds and works only on the keys FillDataRow
                                                // stored.
                                                for (int x = k; x <= maxi; x++)
                                                {
                                                    Decimal wert = 0;
                                                    if (diff == true)
                                                    {
                                                        Decimal wertAktJahr = 0;
                                                        Decimal wertVorJahr = 0;
                                                            // The current row must exist for the account to
                                                            // count. A position with only a prior-year value is
                                                            // therefore not reported in difference mode.
                                                            if (dictSK.TryGetValue(x, out myskValues))
                                                            {
                                                                myskValues.Datensatz[dcTyp] = 2;
                                                                wertAktJahr = Convert.ToDecimal(myskValues.Datensatz[dcWert]);
                                                            }
                                                            if (myskValues != null)
                                                            {
                                                                if (dictSK.TryGetValue(x * -1, out myVorJSKValues))
                                                                {
                                                                    myVorJSKValues.Datensatz[dcTyp] = 2;
                                                                    wertVorJahr = Convert.ToDecimal(myVorJSKValues.Datensatz[dcWert]);
                                                                    wertVorJahr = wertVorJahr * -1;
                                                                }
                                                                // Example: current 200 and stored prior 50 give
                                                                // wertVorJahr -50 and wert 250. The value and the
                                                                // combined period label are written into the current
                                                                // row.
                                                                wert = wertAktJahr - wertVorJahr;
                                                                myskValues.Datensatz[dcWert] = wert;
                                                                myskValues.Datensatz[dcJahr] = bezeichnungJahr + " - " + bezeichnungVorjahr;
                                                            }
                                                    }
                                                    else
                                                    {
                                                        // Entries with flag 0, such as {1,-1,4250,0,0,3,0},
                                                        // take one period and negate it when position 1 is
                                                        // -1.
                                                        if (dictSK.TryGetValue((changesign == true ? x * -1 : x), out myskValues))
                                                        {
                                                            myskValues.Datensatz[dcTyp] = 2;

                                                            wert = Convert.ToDecimal(myskValues.Datensatz[dcWert]);

                                                            if (addValue == false)
                                                            {
                                                                wert = wert * -1;
                                                                myskValues.Datensatz[dcWert] = wert;
                                                            }
                                                        }
                                                    }

                                                    #region inbetweenchecks
                                                    // Section sums grow only when the account row was
                                                    // found. Because of the difference rule, the sum
                                                    // then includes both periods.
                                                    if (myskValues != null)
                                                    {
                                                        if (Ls[5] == 1)
                                                            SummeiKapitalSKR97Resultados = SummeiKapitalSKR97Resultados + wert;
                                                        else if (Ls[5] == 2)
                                                            SummeiKapitalSKR97GastosDepreciaciones = SummeiKapitalSKR97GastosDepreciaciones + wert;
                                                        else if (Ls[5] == 3)
                                                            SummeiKapitalSKR97Ingresos = SummeiKapitalSKR97Ingresos + wert;
                                                        else if (Ls[5] == 4)
                                                            SummeiKapitalSKR97CuentasCobrar = SummeiKapitalSKR97CuentasCobrar + wert;
                                                        else if (Ls[5] == 5)
                                                            SummeiKapitalSKR97Inventarios = SummeiKapitalSKR97Inventarios + wert;
                                                        else if (Ls[5] == 6)
                                                            SummeiKapitalSKR97GastosPagados = SummeiKapitalSKR97GastosPagados + wert;
                                                        else if (Ls[5] == 7)
                                                            SummeiKapitalSKR97Proveedores = SummeiKapitalSKR97Proveedores + wert;
                                                        else if (Ls[5] == 8)
                                                            SummeiKapitalSKR97CuentasPaga = SummeiKapitalSKR97CuentasPaga + wert;
                                                        else if (Ls[5] == 9)
                                                            SummeiKapitalSKR97Impuestos = SummeiKapitalSKR97Impuestos + wert;
                                                        else if (Ls[5] == 10)
                                                            SummeiKapitalSKR97Beneficios = SummeiKapitalSKR97Beneficios + wert;
                                                        else if (Ls[5] == 11)
                                                            SummeiKapitalSKR97OtrosPassivos = SummeiKapitalSKR97OtrosPassivos + wert;
                                                        else if (Ls[5] == 12)
                                                            SummeiKapitalSKR97Inversiones = SummeiKapitalSKR97Inversiones + wert;
                                                        else if (Ls[5] == 13)
                                                            SummeiKapitalSKR97Planta = SummeiKapitalSKR97Planta + wert;
                                                        else if (Ls[5] == 14)
                                                            SummeiKapitalSKR97OtrosActivos = SummeiKapitalSKR97OtrosActivos + wert;
                                                        else if (Ls[5] == 15)
                                                            SummeiKapitalSKR97Propiedas = SummeiKapitalSKR97Propiedas + wert;
                                                        else if (Ls[5] == 16)
                                                            SummeiKapitalSKR97Obligaciones = SummeiKapitalSKR97Obligaciones + wert;
                                                        else if (Ls[5] == 17)
                                                            SummeiKapitalSKR97Capitaizacion = SummeiKapitalSKR97Capitaizacion + wert;
                                                        else if (Ls[5] == 18)
                                                            SummeiKapitalSKR97Dividendos = SummeiKapitalSKR97Dividendos + wert;
                                                        else if (Ls[5] == 19)
                                                            SummeiKapitalSKR97Venta = SummeiKapitalSKR97Venta + wert;
                                                        else if (Ls[5] == 20)
                                                            SummeiKapitalSKR97Saldo = SummeiKapitalSKR97Saldo + wert;
                                                       
                                                    }
                                                    #endregion

                                                    // The detail copy carries the value and label
                                                    // changed above, so dt shows the combined figure for
                                                    // difference rows.
                                                    if (myskValues != null)
                                                    {
                                                        DataRow dr = ZeileKopieren(myskValues.Datensatz);
                                                        dt.Rows.Add(dr);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Two-digit keys: in difference mode both periods of
                                                // group k are read, otherwise the same one-period
                                                // rule as above applies.
                                                Decimal wert = 0;
                                                if (diff == true)
                                                    {
                                                        Decimal wertAktJahr = 0;
                                                        Decimal wertVorJahr = 0;

                                                        // If the current group row is missing, the prior row
                                                        // is still read below, but no row is emitted.
                                                        if (dictSK.TryGetValue(k, out myskValues))
                                                        {
                                                            myskValues.Datensatz[dcTyp] = 2;
                                                            wertAktJahr = Convert.ToDecimal(myskValues.Datensatz[dcWert]);
                                                        }
                                                        // The prior row of group k is read from key -k, and
                                                        // its value enters the difference with the opposite
                                                        // sign.
                                                        if (dictSK.TryGetValue(k * -1, out myVorJSKValues))
                                                        {
                                                                myVorJSKValues.Datensatz[dcTyp] = 2;
                                                                wertVorJahr = Convert.ToDecimal(myVorJSKValues.Datensatz[dcWert]);
                                                                wertVorJahr = wertVorJahr * -1;
                                                        }
                                                        if (myskValues != null)
                                                        {
                                                            wert = wertAktJahr - wertVorJahr;
                                                            myskValues.Datensatz[dcWert] = wert;
                                                            myskValues.Datensatz[dcJahr] = bezeichnungJahr + " - " + bezeichnungVorjahr;
                                                        }
                                                    }
                                                    else if (dictSK.TryGetValue((changesign == true ? k * -1 : k), out myskValues))
                                                    {
                                                        myskValues.Datensatz[dcTyp] = 2;

                                                        wert = Convert.ToDecimal(myskValues.Datensatz[dcWert]);

                                                        if (addValue == false)
                                                        {
                                                            wert = wert * -1;
                                                            myskValues.Datensatz[dcWert] = wert;
                                                        }
                                                    }
                                                // A found group row is relabelled from bilanzaufbau
                                                // and copied without adding to any section sum.
                                                if (myskValues != null)
                                                {
                                                    String Nummer = k.ToString();
                                                    ////////////////Cleaning Nummer Name
                                                    myskValues.Datensatz[dcBezeichnung] = NumberCleaner(C.gettext("SELECT UPPER(aBezeichnung) FROM bilanzaufbau WHERE SKRNummer=" + fibuParam.SKR.ID.ToString() + " AND Nummer=" + Nummer));
                                                    myskValues.Datensatz[dcTyp] = 2; // Detailposition
                                                    myskValues.Datensatz[dcNummer] = k;

                                                    // Only two-digit keys take this extra negation,
                                                    // which applies only when position 1 of the entry is
                                                    // -1.
                                                    if (k >= 10 && k <= 99 && addValue == false)
                                                        myskValues.Datensatz[dcWert] = Convert.ToDecimal(myskValues.Datensatz[dcWert]) * -1;

                                                    DataRow dr = ZeileKopieren(myskValues.Datensatz);
                                                    dt.Rows.Add(dr);
                                                }
                                            }
                                        }
                                        i++;
                                    }
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception exc)
            {
                throw exc;
            }

        }
        /// <summary>
        /// Cleans the result from unnecessary chars
        /// </summary>
        /// <param name="Bezeichnung"></param>
        private String NumberCleaner(String Bezeichnung)
        {
            // Removes a short bracketed prefix: "(1)ABC" has ')' at index 2, below 4, so the text
            // becomes "ABC". A ')' at index 4 or later leaves the text unchanged.
            if (Bezeichnung.StartsWith("("))
            {
                // IndexOf finds the first closing bracket. The limit of 4 means only prefixes of
                // at most three characters including "(" are removed.
                int schlussIndex = Bezeichnung.IndexOf(')');

                if (schlussIndex > -1 && schlussIndex < 4)
                    Bezeichnung = Bezeichnung.Substring(schlussIndex + 1);
            }
            // Removes a short bracketed suffix: "ABC (12)" has '(' at index 4, which is greater
            // than 8 - 5, so the text becomes "ABC". The character before the bracket is cut as
            // well.
            if (Bezeichnung.EndsWith(")"))
            {
                int openIndex = Bezeichnung.LastIndexOf('(');

                // Substring(0, openIndex - 1) drops the bracket and the character before it, which
                // is the separating blank in the example above.
                if (openIndex > -1 && openIndex > Bezeichnung.Length - 5)
                    Bezeichnung = Bezeichnung.Substring(0, openIndex - 1);
            }
            // Texts without such brackets are returned unchanged.
            return Bezeichnung;
        }

        /// <summary>
        /// Initializes all the variables again
        /// </summary>
        private void SummenLeeren()
        {
            // Only the sum set of the active chart and layout is reset, since the walk reads and
            // writes only that set.
            if (skr98eingestellt)
            {
                if (direkt == true)//98 Direkt
                {
                    // These nine sums match the SKR98 direct headings 1 to 9.
                    SummedKapitalSKR98SaldoEfectivoInicial = 0;
                    SummedKapitalSKR98SaldoEfectivoFinal = 0;
                    SummedKapitalSKR98Efectivo = 0;
                    SummedKapitalSKR98Inversiones = 0;
                    SummedKapitalSKR98Obligaciones = 0;
                    SummedKapitalSKR98OtrosActivos = 0;
                    SummedKapitalSKR98OtrosRecaudos = 0;
                    SummedKapitalSKR98Pago = 0;
                    SummedKapitalSKR98Propiedad = 0;
                }
                else//98 Indirekt
                {
                    // These thirteen sums match the SKR98 indirect headings 1 to 13.
                    SummeiKapitalSKR98CuentasCobrar = 0;
                    SummeiKapitalSKR98CuentasOtrosPagar = 0;
                    SummeiKapitalSKR98CuentasPagar = 0;
                    SummeiKapitalSKR98Gastos = 0;
                    SummeiKapitalSKR98Impuestos = 0;
                    SummeiKapitalSKR98Ingresos = 0;
                    SummeiKapitalSKR98Inventarios = 0;
                    SummeiKapitalSKR98Inversiones = 0;
                    SummeiKapitalSKR98Obligaciones = 0;
                    SummeiKapitalSKR98OtrosActivos = 0;
                    SummeiKapitalSKR98OtrosRecaudos = 0;
                    SummeiKapitalSKR98Resultados = 0;
                    SummeiKapitalSKR98Saldo = 0;
                }
            }
            else
            {
                if (direkt == true)//97 Direkt
                {
                    // These eighteen sums match the SKR97 direct headings 1 to 18.
                    SummedKapitalSKR97Beneficios = 0; 
                    SummedKapitalSKR97Capitaizacion= 0;
                    SummedKapitalSKR97Cuentas = 0;
                    SummedKapitalSKR97Deudores = 0;
                    SummedKapitalSKR97Devoluciones = 0;
                    SummedKapitalSKR97Dividendos = 0;
                    SummedKapitalSKR97Impuestos = 0;
                    SummedKapitalSKR97Ingressos = 0;
                    SummedKapitalSKR97Inversiones = 0;
                    SummedKapitalSKR97Obligaciones = 0;
                    SummedKapitalSKR97OtrosActivos = 0;
                    SummedKapitalSKR97Otrospasivos = 0;
                    SummedKapitalSKR97Pago = 0;
                    SummedKapitalSKR97Planta = 0;
                    SummedKapitalSKR97Propiedades = 0;
                    SummedKapitalSKR97SaldoFinal = 0;
                    SummedKapitalSKR97SaldoInitial = 0;
                    SummedKapitalSKR97Venta = 0;
                }
                else//97 Indirekt
                {
                    // These twenty sums match the SKR97 indirect headings 1 to 20.
                    SummeiKapitalSKR97Beneficios = 0;
                    SummeiKapitalSKR97Capitaizacion = 0;
                    SummeiKapitalSKR97CuentasCobrar = 0;
                    SummeiKapitalSKR97CuentasPaga = 0;
                    SummeiKapitalSKR97Dividendos = 0;
                    SummeiKapitalSKR97GastosDepreciaciones = 0;
                    SummeiKapitalSKR97GastosPagados = 0;
                    SummeiKapitalSKR97Impuestos = 0;
                    SummeiKapitalSKR97Ingresos = 0;
                    SummeiKapitalSKR97Inventarios = 0;
                    SummeiKapitalSKR97Inversiones = 0;
                    SummeiKapitalSKR97Obligaciones = 0;
                    SummeiKapitalSKR97OtrosActivos = 0;
                    SummeiKapitalSKR97OtrosPassivos = 0;
                    SummeiKapitalSKR97Planta = 0;
                    SummeiKapitalSKR97Propiedas = 0;
                    SummeiKapitalSKR97Proveedores = 0;
                    SummeiKapitalSKR97Resultados = 0;
                    SummeiKapitalSKR97Saldo = 0;
                    SummeiKapitalSKR97Venta = 0;
                }
            }
        }

        /// <summary>
        /// Copy a value Row
        /// </summary>
        /// <param name="Kopie"></param>
        /// <returns></returns>
        private DataRow ZeileKopieren(DataRow Kopie)
        {
            // Creates a new row of dt and copies the five columns by column object. The copy can
            // be added to dt while the original stays detached in dictSK for further lookups,
            // because one DataRow cannot be added to a table twice.
            DataRow Copy = dt.NewRow();
            Copy[dcBezeichnung] = Kopie[dcBezeichnung];
            Copy[dcJahr] = Kopie[dcJahr];
            Copy[dcNummer] = Kopie[dcNummer];
            Copy[dcTyp] = Kopie[dcTyp];
            // The value is copied as it is at this moment, so later sign changes to the stored row
            // do not reach rows already added.
            Copy[dcWert] = Kopie[dcWert];
            return Copy;
        }

        #region SKValue Class
        /// <summary>
        /// Summary description for SKValue.
        /// </summary>
        private class SKValues
        {
            /// <summary>
            /// The DataRow belonging to this Value Pair
            /// </summary>
            public DataRow Datensatz;
            /// <summary>
            /// The value for this year
            /// </summary>
            public decimal WertJahr;
            /// <summary>
            /// Period label and period flag given at construction: true for current-period entries
            /// (positive keys), false for prior-period ones.
            /// </summary>
            public string Jahr;
            public bool AktJahr;

            /// <param name="WertJahr"></param>
            /// <param name="DR"></param>
            public SKValues(decimal WertJahr, string Jahr, DataRow DR, bool AktJahr)
            {
                // FillDataRow passes the value and label it also wrote into DR. The layout walk
                // then reads and changes the row through Datensatz.
                this.WertJahr = WertJahr;
                this.Jahr = Jahr;
                this.Datensatz = DR;
                this.AktJahr = AktJahr;
            }
        }

        #endregion
    }
    #endregion
}
