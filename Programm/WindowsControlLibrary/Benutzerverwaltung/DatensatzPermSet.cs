/*
 * Decides whether create, read, write and delete actions are allowed on records by combining the
 * current user's role permissions with a license check. The private constructor sets the four
 * permission flags from the role. The public constructors then order the candidate license types
 * and open a license for the first type that has a nonzero count. They also register the owner
 * form in a static tracker keyed by license type. The permission properties can open the license
 * lazily, and Dispose closes it and removes the form's tracker entry. A missing-role exception and
 * a version-mismatch exception type are also defined here.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Windows.Forms;
using WindowsControlLibrary.Base;
using CallaTia;
using CallaTia.Basis;
using CallaTia.Interfaces;
using static WindowsControlLibrary.Globalization.Sprachtools;

namespace WindowsControlLibrary.Benutzerverwaltung
{
    public class DatensatzPermSet : IDisposable
    {
        /// <summary>
        /// Shared by all instances. The constructor adds the owner form when RequirePermission is
        /// true, and Dispose removes it. Weak references let closed forms be collected, and Dispose
        /// prunes dead entries while it scans.
        /// </summary>
        public static readonly Dictionary<LizenzTyp, List<WeakReference>> dictLicenceTracker =
            new Dictionary<LizenzTyp, List<WeakReference>>();

        private readonly Rolle _rolle = Rolle.Null;

        private readonly LizenzTyp lizTyp;
        private readonly LizenzTyp[] lizenzTypen;
        private readonly Form ownerForm;

        /// <summary>
        /// Stored check state: 1 means usable, 0 means an open attempt returned no license, -1
        /// means the license count was zero. It is read only through the lizCheck property, which
        /// can report something else.
        /// </summary>
        private int _lizCheck;
        private Lizenz lizenz;

        private bool bCreate, bRead, bWrite, bDelete;

        /// <summary>
        /// Sets only the permission flags; the chaining public constructor fills in the license
        /// fields afterwards. A null role denies everything, Rolle.Null grants everything, and any
        /// other role takes its flags from the current user.
        /// </summary>
        private DatensatzPermSet(Rolle Rolle, bool RequirePermission = true)
        {
            lizCheck = 1;
            var U = User.Current;
            if (Rolle == null)
            {
                _rolle = Rolle.Null;
                bCreate = false;
                bRead = false;
                bWrite = false;
                bDelete = false;
                return;
            }

            _rolle = Rolle;
            // Rolle.Null stands for "no role required" and opens all four actions, unlike a null
            // argument, which closes them.
            if (_rolle == Rolle.Null)
            {
                bCreate = true;
                bRead = true;
                bWrite = true;
                bDelete = true;
                return;
            }

            if (U.IsInRolle(_rolle))
            {
                bRead = U.RollePermission(_rolle, RolleAccess.Read);
                bWrite = U.RollePermission(_rolle, RolleAccess.WriteX);
                bCreate = U.RollePermission(_rolle, RolleAccess.CreateX);
                bDelete = U.RollePermission(_rolle, RolleAccess.DeleteX);
            }
            else
            {
                bCreate = false;
                bRead = false;
                bWrite = false;
                bDelete = false;
                // A user outside the role gets all flags false. The exception is raised only when
                // permission is required, so callers passing false get a set that denies every
                // action.
                if (RequirePermission)
                    throw new SecurityExceptionEx(_rolle);
            }
        }

        /// <summary>
        /// Wraps the single license type in an array and delegates to the array overload.
        /// </summary>
        public DatensatzPermSet(Rolle Rolle, LizenzTyp LizenzTyp, Form OwnerForm, bool RequirePermission = true)
            : this(Rolle, new[] { LizenzTyp }, OwnerForm, RequirePermission)
        {
        }

        public DatensatzPermSet(
            Rolle Rolle,
            LizenzTyp[] LizenzTypen,
            Form OwnerForm,
            bool RequirePermission = true)
            : this(Rolle, RequirePermission)
        {
            // All-bits-set value used as the "no license type chosen" sentinel. It is restored
            // after each failed attempt and tested after the loop.
            lizTyp = (LizenzTyp)0xffffFFFF;
            // Cloned so later changes to the caller's array do not alter the names that ToString
            // lists.
            lizenzTypen = (LizenzTyp[])LizenzTypen.Clone();

            // Orders FindIt's candidates by MultiLicense.Check. For POS or terminal users, passing
            // types come first; for other users, failing types come first. For example, with [A,B]
            // where only A passes, a POS user gets [A,B] and anyone else gets [B,A].
            var list = LizenzKoppler.FindIt(LizenzTypen);
            var listLocked = new List<LizenzTyp>();
            var listSorted = new List<LizenzTyp>();

            if (list.Count > 0)
            {
                if (CheckUserLite())
                {
                    foreach (var lt in list)
                        if (MultiLicense.Check(lt))
                            listSorted.Add(lt);
                        else
                            listLocked.Add(lt);

                    listSorted.AddRange(listLocked);
                }
                else
                {
                    foreach (var lt in list)
                        if (MultiLicense.Check(lt))
                            listLocked.Add(lt);
                        else
                            listSorted.Add(lt);

                    listSorted.AddRange(listLocked);
                }
            }

            // If FindIt yields nothing, the requested types are tried in their given order.
            if (listSorted.Count == 0)
                listSorted.AddRange(LizenzTypen);

            if (RequirePermission)
            {
                Exception lastException = null;

                // Tries candidates in order. A zero-count type sets lizCheck to -1 and is skipped,
                // unless it is the last one, which throws LicenseException. The first type with a
                // count opens its license and ends the loop. InitLicense runs silently while more
                // candidates remain, so its failure is caught here and the next type is tried.
                for (var i = 0; i < listSorted.Count; i++)
                {
                    lizTyp = listSorted[i];
                    try
                    {
                        if (Lizenzen.GetLicenseCount(lizTyp) == 0)
                        {
                            lizCheck = -1;
                            if (i + 1 == listSorted.Count)
                                throw new LicenseException(lizTyp);
                        }
                        else
                        {
                            lizTyp = listSorted[i];
                            InitLicense(i + 1 < listSorted.Count);
                            break;
                        }
                    }
                    catch (Exception E)
                    {
                        // Remembers the failure and resets the sentinel. The last candidate
                        // rethrows instead of continuing.
                        lastException = E;
                        lizTyp = (LizenzTyp)0xffffFFFF;
                        if (i + 1 == listSorted.Count)
                            throw;
                    }
                }

                if (lizTyp == (LizenzTyp)0xffffFFFF && lastException != null)
                    throw lastException;

                // Registers the owner form under the license type that was finally chosen,
                // creating that type's list on first use.
                if (!dictLicenceTracker.TryGetValue(lizTyp, out var trackers))
                {
                    trackers = new List<WeakReference>();
                    dictLicenceTracker.Add(lizTyp, trackers);
                }

                ownerForm = OwnerForm;
                trackers.Add(new WeakReference(OwnerForm));
            }
        }

        /// <summary>
        /// The finalizer runs the same cleanup, so the license is closed and the tracker entry is
        /// dropped even without an explicit Dispose.
        /// </summary>
        ~DatensatzPermSet() => Dispose();

        public bool Delete
        {
            // Opens the license lazily when the check state reads 0. Access is granted only when
            // the check reads 1 and the role allows deletion. Write, Create and Read below follow
            // the same pattern.
            get
            {
                if (lizCheck == 0)
                    InitLicense();
                return lizCheck == 1 && bDelete;
            }
        }

        public bool Write
        {
            get
            {
                if (lizCheck == 0)
                    InitLicense();
                return lizCheck == 1 && bWrite;
            }
        }

        public bool Create
        {
            get
            {
                if (lizCheck == 0)
                    InitLicense();
                return lizCheck == 1 && bCreate;
            }
        }

        public bool Read
        {
            get
            {
                if (lizCheck == 0)
                    InitLicense();
                return lizCheck == 1 && bRead;
            }
        }

        /// <summary>
        /// These Query_ variants never open a license. They reject only the zero-count state -1, so
        /// they return the plain role flag when the state is 1, 0 or -2.
        /// </summary>
        public bool Query_Delete => lizCheck != -1 && bDelete;
        public bool Query_Write => lizCheck != -1 && bWrite;
        public bool Query_Create => lizCheck != -1 && bCreate;
        public bool Query_Read => lizCheck != -1 && bRead;

        /// <summary>
        /// Reports 1 whenever no license object is held, and -2 when the held license is no longer
        /// valid. Only otherwise does it return the stored value.
        /// </summary>
        private int lizCheck
        {
            get
            {
                if (lizenz == null)
                    return 1;
                if (!lizenz.bValid)
                    return -2;
                return _lizCheck;
            }
            set => _lizCheck = value;
        }

        /// <summary>
        /// POS and terminal users count as "lite". This decides which group of candidates the
        /// constructor puts first.
        /// </summary>
        private bool CheckUserLite()
        {
            var ut = User.Current.Benutzertyp;

            if (ut == Benutzertyp.Kasse_POS || ut.IsTerminalUser)
                return true;

            return false;
        }

        /// <summary>
        /// Closes the license and removes this instance's form from the tracker. The list is walked
        /// backwards so RemoveAt does not shift entries that have not been visited yet. Dead
        /// references are removed along the way, and the walk stops at the first match, so other
        /// permission sets for the same form keep their entries.
        /// </summary>
        public void Dispose()
        {
            if (lizenz != null)
            {
                Lizenzen.CloseLicense(lizenz);
                lizenz = null;
            }

            if (dictLicenceTracker.TryGetValue(lizTyp, out var trackers))
            {
                for (var i = trackers.Count - 1; i >= 0; i--)
                {
                    var wrf = trackers[i];
                    if (!wrf.IsAlive)
                    {
                        trackers.RemoveAt(i);
                    }
                    else
                    {
                        if (wrf.Target == ownerForm)
                        {
                            trackers.RemoveAt(i);
                            break;
                        }
                    }
                }
            }

            if (lizCheck == 0)
                Lizenzen.RemoveTimeLock(lizTyp);
        }

        public string GetLizenzname()
        {
            return lizTyp.ToString();
        }

        private void InitLicense()
        {
            InitLicense(false);
        }

        /// <summary>
        /// Opens the license for lizTyp. A null result sets the state to 0 and is tolerated only
        /// for the NotFound status; any other status throws. Silent mode throws a plain
        /// ApplicationException, which the constructor's loop catches before trying the next
        /// candidate. Otherwise a LicenseException is thrown.
        /// </summary>
        private void InitLicense(bool Silent)
        {
            lizenz = Lizenzen.OpenLicense(lizTyp);
            if (lizenz == null)
            {
                lizCheck = 0;
                if (Lizenzen.LastError != LizenzStatus.NotFound)
                {
                    if (Silent)
                        throw new ApplicationException("<°)>>>><|");
                    throw new LicenseException(lizTyp);
                }
            }
            else
            {
                lizCheck = 1;
            }
        }


        /// <summary>
        /// Reading Read may open the license. Only when reading is allowed are the other three
        /// flags cleared; otherwise nothing changes and false is returned.
        /// </summary>
        public bool NurLeserechteSetzen()
        {
            if (Read)
            {
                bDelete = false;
                bWrite = false;
                bCreate = false;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds three lines separated by carriage returns: license names, role name and formatted
        /// rights. The rights line falls back to translated "unknown" text if the lookup throws.
        /// </summary>
        public override string ToString()
        {
            var rol = _rolle == Rolle.Null ? Translate("Keine Rolle") : _rolle.Name;
            string Str;
            try
            {
                Str = RolleHelper.FormatEx(User.Current.RolleByte(_rolle));
            }
            catch
            {
                Str = Translate("Unbekannte Rechte");
            }

            var lt = "";
            var Zähler = lizenzTypen.Length;
            foreach (var l in lizenzTypen)
            {
                lt += FeatureNames.GetFriendlyName(l);
                // The counter is decremented before the test. For A, B, C: after A it is 2, giving
                // ", "; after B it is 1, giving " oder "; after C it is 0, adding nothing. The
                // result is "A, B oder C".
                if (--Zähler > 1)
                    lt += Translate(", ");
                else if (Zähler > 0)
                    lt += Translate(" oder ");
            }

            return Translate("Lizenz") + ":   " + lt + "\r" +
                   Translate("Rolle") + ":     " + rol + "\r" +
                   Translate("Rechte") + ": " + Str;
        }
    }

    /// <summary>
    /// Zephir-Rechtehandling - Ausnahme, dass Rolle nicht in aktuellem Benutzerkontext enthalten ist
    /// </summary>
    public class SecurityExceptionEx : Exception
    {
        /// <summary>
        /// The constructor itself throws a SecurityException, so code that writes throw new
        /// SecurityExceptionEx(...) actually surfaces a SecurityException.
        /// </summary>
        public SecurityExceptionEx(Rolle Rolle)
        {
            throw new SecurityException(Translate("Fehlende Rolle: {0}", Rolle.Name));
        }

        /// <summary>
        /// Several roles are joined as "A" oder "B" oder . Then the trailing space, connector word
        /// and space (its length plus 2) are cut off. An empty array yields an empty message.
        /// </summary>
        public SecurityExceptionEx(Rolle[] Rollen)
        {
            var Ausgabe = "";
            if (Rollen.Length == 1)
                Ausgabe = Translate("Fehlende Rolle: {0}", Rollen[0].Name);
            else if (Rollen.Length > 1)
            {
                var strOder = Translate("oder");
                var strRollen = new System.Text.StringBuilder();
                foreach (var R in Rollen)
                    strRollen.AppendFormat("\"{0}\" {1} ", R.Name, strOder);
                strRollen.Length -= strOder.Length + 2;
                Ausgabe = Translate("Fehlende Rollen: {0}", strRollen.ToString());
            }

            throw new SecurityException(Ausgabe);
        }
    }

    /// <summary>
    /// Raised when the data requires a different program version. The parameterless form uses a
    /// fixed default message.
    /// </summary>
    public class ZephirWrongVersionException : ApplicationException
    {
        public ZephirWrongVersionException()
            : base("Dieser Mandant benötigt eine andere ZEPHIR Avenue Version.")
        {
        }

        public ZephirWrongVersionException(string MSG)
            : base(MSG)
        {
        }

        public ZephirWrongVersionException(string MSG, Exception Inner)
            : base(MSG, Inner)
        {
        }
    }
}
