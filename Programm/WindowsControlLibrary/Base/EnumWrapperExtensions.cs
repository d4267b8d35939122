namespace WindowsControlLibrary.Base
{
    /// <summary>
    /// Kurzform für <see cref="EnumWrapper.GetByID{T}(int)"/> auf einer gelesenen ID.
    /// </summary>
    public static class EnumWrapperExtensions
    {
        public static T GetByID<T>(this int ID) where T : EnumWrapper => EnumWrapper.GetByID<T>(ID);
    }
}
