// Part of the stand-in for Microsoft Excel (host program; cannot run here): a managed stand-in
// for Windows' running object table, holding the open workbooks of all Application instances of
// this process in opening order. It is handed to the ole32 stand-in (libole32.so), whose
// GetRunningObjectTable gives it back, so MSExcelWorkbookRunningInstances.Enum() finds them.
// Only EnumRunning, the enumerator's Next and the moniker's BindToObject do real work.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using FILETIME = System.Runtime.InteropServices.ComTypes.FILETIME;

namespace Microsoft.Office.Interop.Excel
{
    internal class RunningObjectTable : IRunningObjectTable
    {
        private static readonly RunningObjectTable s_table = new RunningObjectTable();
        private static readonly List<Workbook> s_workbooks = new List<Workbook>();
        private static bool s_handedOut;

        [DllImport("ole32.dll")]
        private static extern void SetRunningObjectTable(IntPtr rot);

        internal static void Register(Workbook wb)
        {
            s_workbooks.Add(wb);
            if (s_handedOut) return;
            s_handedOut = true;
            try
            {
                SetRunningObjectTable(Marshal.GetComInterfaceForObject(s_table, typeof(IRunningObjectTable)));
            }
            catch (DllNotFoundException) { }
            catch (EntryPointNotFoundException) { }
        }

        internal static void Revoke(Workbook wb) { s_workbooks.Remove(wb); }

        public void EnumRunning(out IEnumMoniker ppenumMoniker)
        {
            ppenumMoniker = new WorkbookMonikers(new List<Workbook>(s_workbooks));
        }

        public int Register(int grfFlags, object punkObject, IMoniker pmkObjectName) { throw new NotImplementedException(); }
        public void Revoke(int dwRegister) { throw new NotImplementedException(); }
        public int IsRunning(IMoniker pmkObjectName) { throw new NotImplementedException(); }
        public int GetObject(IMoniker pmkObjectName, out object ppunkObject) { throw new NotImplementedException(); }
        public void NoteChangeTime(int dwRegister, ref FILETIME pfiletime) { throw new NotImplementedException(); }
        public int GetTimeOfLastChange(IMoniker pmkObjectName, out FILETIME pfiletime) { throw new NotImplementedException(); }
    }

    internal class WorkbookMonikers : IEnumMoniker
    {
        private readonly List<Workbook> _workbooks;
        private int _next;

        internal WorkbookMonikers(List<Workbook> workbooks) { _workbooks = workbooks; }

        public int Next(int celt, IMoniker[] rgelt, IntPtr pceltFetched)
        {
            int fetched = 0;
            while (fetched < celt && _next < _workbooks.Count)
            {
                rgelt[fetched++] = new WorkbookMoniker(_workbooks[_next++]);
            }
            if (pceltFetched != IntPtr.Zero) Marshal.WriteInt32(pceltFetched, fetched);
            return fetched == celt ? 0 : 1;
        }

        public int Skip(int celt) { throw new NotImplementedException(); }
        public void Reset() { throw new NotImplementedException(); }
        public void Clone(out IEnumMoniker ppenum) { throw new NotImplementedException(); }
    }

    internal class WorkbookMoniker : IMoniker
    {
        private readonly Workbook _workbook;

        internal WorkbookMoniker(Workbook workbook) { _workbook = workbook; }

        public void BindToObject(IBindCtx pbc, IMoniker pmkToLeft, ref Guid riidResult, out object ppvResult)
        {
            ppvResult = _workbook;
        }

        public void GetClassID(out Guid pClassID) { throw new NotImplementedException(); }
        public int IsDirty() { throw new NotImplementedException(); }
        public void Load(IStream pStm) { throw new NotImplementedException(); }
        public void Save(IStream pStm, bool fClearDirty) { throw new NotImplementedException(); }
        public void GetSizeMax(out long pcbSize) { throw new NotImplementedException(); }
        public void BindToStorage(IBindCtx pbc, IMoniker pmkToLeft, ref Guid riid, out object ppvObj) { throw new NotImplementedException(); }
        public void Reduce(IBindCtx pbc, int dwReduceHowFar, ref IMoniker ppmkToLeft, out IMoniker ppmkReduced) { throw new NotImplementedException(); }
        public void ComposeWith(IMoniker pmkRight, bool fOnlyIfNotGeneric, out IMoniker ppmkComposite) { throw new NotImplementedException(); }
        public void Enum(bool fForward, out IEnumMoniker ppenumMoniker) { throw new NotImplementedException(); }
        public int IsEqual(IMoniker pmkOtherMoniker) { throw new NotImplementedException(); }
        public void Hash(out int pdwHash) { throw new NotImplementedException(); }
        public int IsRunning(IBindCtx pbc, IMoniker pmkToLeft, IMoniker pmkNewlyRunning) { throw new NotImplementedException(); }
        public void GetTimeOfLastChange(IBindCtx pbc, IMoniker pmkToLeft, out FILETIME pFileTime) { throw new NotImplementedException(); }
        public void Inverse(out IMoniker ppmk) { throw new NotImplementedException(); }
        public void CommonPrefixWith(IMoniker pmkOther, out IMoniker ppmkPrefix) { throw new NotImplementedException(); }
        public void RelativePathTo(IMoniker pmkOther, out IMoniker ppmkRelPath) { throw new NotImplementedException(); }
        public void GetDisplayName(IBindCtx pbc, IMoniker pmkToLeft, out string ppszDisplayName) { throw new NotImplementedException(); }
        public void ParseDisplayName(IBindCtx pbc, IMoniker pmkToLeft, string pszDisplayName, out int pchEaten, out IMoniker ppmkOut) { throw new NotImplementedException(); }
        public int IsSystemMoniker(out int pdwMksys) { throw new NotImplementedException(); }
    }
}
