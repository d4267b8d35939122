using System;

namespace PPS.PPSUtils
{
    /// <summary>
    ///     Einfache Matrive
    /// </summary>
    /// <typeparam name="DataType"> Objekttype </typeparam>
    public class Matrix<DataType>
    {
        /// <summary>
        ///     Zeilen Anzahl
        /// </summary>
        private readonly int rows;

        /// <summary>
        ///     Spalten Anzahl
        /// </summary>
        private readonly int columns;

        /// <summary>
        ///     Daten
        /// </summary>
        private readonly DataType[] data;

        /// <summary>
        ///     Initialisiert neue Instanz
        /// </summary>
        /// <param name="rows">   Zeilen Anzahl </param>
        /// <param name="columns">Spalten Anzahl </param>
        public Matrix(int rows, int columns)
        {
            this.rows = rows;
            this.columns = columns;
            // The flat array holds rows * columns cells; a zero dimension gives an empty array, a
            // negative product throws, and a large product can overflow int.
            data = new DataType[rows * columns];
        }

        /// <summary>
        ///     Zeilen Anzahl
        /// </summary>
        public int Rows
        {
            get
            {
                return rows;
            }
        }

        /// <summary>
        ///     Spalten Anzahl
        /// </summary>
        public int Columns
        {
            get
            {
                return columns;
            }
        }

        /// <summary>
        ///     Wert in Zelle r,c
        /// </summary>
        /// <param name="r"> Zellenzeile </param>
        /// <param name="c"> Zellenspalte </param>
        /// <returns> Wert </returns>
        public DataType this[int r, int c]
        {
            get
            {
                // Cells are stored row by row, so cell (r, c) sits at r * columns + c; in a 3x4
                // grid, (2, 1) is index 9. Only the flat array bound is checked, so an
                // out-of-range column can silently reach a cell in the next row.
                return data[(r * columns) + c];
            }
            set
            {
                data[(r * columns) + c] = value;
            }
        }
    }

    /// <summary>
    /// Adjazenzmatrix, gerichtet, mit Gewichtung
    /// </summary>
    /// <typeparam name="WeightType"> Gewichttyp </typeparam>
    /// <typeparam name="NodeType"> Knotentyp </typeparam>
    public class AdjazenzMatrix<NodeType, WeightType> : Matrix<WeightType>
    {
        /// <summary>
        /// Knotendaten
        /// </summary>
        private readonly NodeType[] node_data;

        /// <summary>
        /// Initialisiert neue Instanz
        /// </summary>
        /// <param name="nodes"> Anzahl Knoten </param>
        public AdjazenzMatrix(int nodes)
            : base(nodes, nodes)
        {
            // One node value per row, so node indices match the row and column indices of the
            // weight grid.
            this.node_data = new NodeType[nodes];
        }

        /// <summary>
        /// Wert eines Knotens
        /// </summary>
        /// <param name="node_index"> Knotenindex </param>
        /// <returns> Wert des Knotenindexes </returns>
        public NodeType this[int node_index]
        {
            get
            {
                return node_data[node_index];
            }
            set
            {
                // Empty node values are rejected; for a non-nullable value type this check never
                // fires.
                if (value == null)
                {
                    throw new ArgumentNullException();
                }

                node_data[node_index] = value;
            }
        }

        /// <summary>
        /// Knotenanzahl
        /// </summary>
        public int NodeCount
        {
            get
            {
                // Equals both Rows and Columns, since the base grid is built square from the node
                // count.
                return node_data.Length;
            }
        }
    }
}
