/*
 * A WinForms Form already satisfies this contract through its inherited GetType, Show and Dispose.
 */
using System;

namespace WaWi.Belege.Interfaces
{
    public interface IKommissionierlisteFormular : IDisposable
    {
        Type GetType();
        void Show();
    }
}
