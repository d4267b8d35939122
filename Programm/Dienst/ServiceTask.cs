using System;
using Tools;

namespace Dienst
{
    /// <summary>
    /// Basis der Aufgaben eines ZEPHIR-Dienstes. Der ServiceHost ruft RunWennNötig einmal je Schleife auf;
    /// die Aufgabe legt über SetIntervallMinuten fest, wie oft Run wirklich läuft (0 oder weniger: nie).
    /// Fehler meldet jede Aufgabe selbst; eine Ausnahme aus Run gilt als erfolglose Ausführung und geht an den Host.
    /// </summary>
    public abstract class ServiceTask : IDisposable
    {
        private DateTime letzteAusführung = DateTime.MinValue;

        protected ServiceTask(ZephirServiceTyp ZephirServiceTyp)
        {
            this.ZephirServiceTyp = ZephirServiceTyp;
        }

        /// <summary>Diensttyp, für den die Aufgabe geschrieben ist.</summary>
        public ZephirServiceTyp ZephirServiceTyp { get; }

        /// <summary>Abstand der Ausführungen in Minuten.</summary>
        protected int IntervallMinuten { get; set; }

        /// <summary>Ergebnis der letzten Ausführung; bleibt stehen, bis Run wieder läuft.</summary>
        public bool LetzteAusführungErfolgreich { get; private set; }

        /// <summary>Führt die Aufgabe aus und meldet, ob sie gelungen ist.</summary>
        protected abstract bool Run();

        /// <summary>Setzt IntervallMinuten (aus der Einrichtung der Aufgabe).</summary>
        protected abstract void SetIntervallMinuten();

        /// <summary>Führt Run aus, wenn seit dem letzten Start mindestens IntervallMinuten vergangen sind.</summary>
        public void RunWennNötig()
        {
            SetIntervallMinuten();
            if (IntervallMinuten <= 0 || DateTime.Now - letzteAusführung < TimeSpan.FromMinutes(IntervallMinuten))
                return;
            letzteAusführung = DateTime.Now;
            LetzteAusführungErfolgreich = false;
            LetzteAusführungErfolgreich = Run();
        }

        public virtual void Dispose()
        {
        }
    }
}
