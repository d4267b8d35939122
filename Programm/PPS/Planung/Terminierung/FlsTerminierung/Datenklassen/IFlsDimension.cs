/*
 * Exposes a plantafel dimension: its parent FlsPlantafel, a PlantafelDimension, a Historie of the
 * same type, its elements and a keyed lookup. TDimensionElement is covariant, so a dimension of a
 * derived element type can be used where one of a base element type is expected.
 */
using WindowsControlLibrary.BaseControls.PlantafelControl;
using System.Collections.Generic;






namespace PPS.Planung.Terminierung.FlsTerminierung.Datenklassen
{
    /// <summary>
    /// Interface, das die öffentlichen Verwendungen der FlsDimension umfasst
    /// </summary>
    public interface IFlsDimension<out TDimensionElement, TKey, TWrappedElement>
        where TDimensionElement : FlsDimensionElement<TKey, TWrappedElement>
        where TWrappedElement : class
    {
        FlsPlantafel Parent
        { get; }

        PlantafelDimension PlantafelDimension
        { get; }

        /// <summary>
        /// Historie returns the same interface type, which keeps TDimensionElement in an output
        /// position as covariance requires.
        /// </summary>
        IFlsDimension<TDimensionElement, TKey, TWrappedElement> Historie
        { get; }
        IEnumerable<TDimensionElement> Elemente
        { get; }

        /// <summary>
        /// WrappedElement can default to null only because TWrappedElement is constrained to class;
        /// NurValidNotCreate defaults to false.
        /// </summary>
        TDimensionElement GetDimensionElement(TKey Key, TWrappedElement WrappedElement = null, bool NurValidNotCreate = false);
    }
}
