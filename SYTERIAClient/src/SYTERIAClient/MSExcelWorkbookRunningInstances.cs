using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace SYTERIAClient
{
	/// <summary>
	/// Iterates through all the Excel workbooks registered 
	/// in the running objects table
	/// </summary>
	public class MSExcelWorkbookRunningInstances
	{
		/// <summary>
		/// Obtains a bind context used for moniker binding operations.
		/// </summary>
		[DllImport("ole32.dll", EntryPoint = "CreateBindCtx")]
		private static extern int CreateBindCtx(uint reserved, out IBindCtx ppbc);

		/// <summary>
		/// The following COM API is used to get an
		/// instances of a metadata that contains information
		/// about the running objects and is responsible for 
		/// running object management.
		/// </summary>
		/// <param name="reserved">This parameter is
		/// reserved and must be 0.</param>
		/// <param name="prot">Receives the output
		/// IRunningObjectTable interface pointer.</param>
		[DllImport("ole32.dll", CharSet = CharSet.None,
			ExactSpelling = false, PreserveSig = true)]
		public static extern void GetRunningObjectTable(int reserved,
			out IRunningObjectTable prot);

		/// <summary>
		/// Returns a table with all running instances
		/// of all currently open MS Excel workbooks.
		/// </summary>
		/// <returns>Instances of MS Excel Worksheet</returns>
		public static IEnumerable<object> Enum()
		{
			IRunningObjectTable runningObjectTable;
			IEnumMoniker monikerEnumerator;
			IntPtr pNumFetched = new IntPtr();
			IMoniker[] monikers;
			// The HRESULT is discarded; if no table is returned, the EnumRunning call below
			// throws.
			GetRunningObjectTable(0, out runningObjectTable);
			monikerEnumerator = null;
			runningObjectTable.EnumRunning(out monikerEnumerator);

			//IEnumMoniker Interface
			//Enables enumeration of monikers. You can create a moniker 
			//enumerator directly by calling the CreateClassMoniker function.

			// Moniker interface:
			// Contains methods that enable you to indirectly manipulate 
			//objects by giving you an intermediate, and therefore, actionable 
			//way of referring to the object.

			pNumFetched = new IntPtr();
			// A single slot is reused for each Next call, so each moniker replaces the one before.
			monikers = new IMoniker[1];
			IBindCtx bindCtx;

			//CreateBindCtx function:
			//Obtains an implementation of the IBindCtx object, 
			//which represents bind context. The bind context stores 
			//information about a particular moniker-binding operation
			CreateBindCtx(0, out bindCtx);
			// This contains information about the "context" for a bind
			// operation.  This operation is useful to optimize operations,
			// such as a series of IMoniker::BindToStorage calls, as well
			// as provide additional parameters for communication between the
			// moniker and an object.
			
			//Enumerate through 1 moniker at a time
			while (monikerEnumerator.Next(1, monikers, pNumFetched) == 0)
			{
				// The name starts empty so that any object which fails to bind or has no
				// Application.Name is skipped and not returned.
				string strDisplayName ="";
				object comObject = null;

				// Monikers that are not spreadsheet objects often fail to bind or lack an
				// Application property; the empty catch lets enumeration go on past them.
				try
				{
					//Gets the GUID of an IUnknown interface
					Guid iid = new Guid("{00000000-0000-0000-C000-000000000046}");

					//BindToObject: Called to satisfy a call to BindToObject.
					//That is the moniker is able to connect to the object.
					monikers[0].BindToObject(bindCtx, null, ref iid,
						out comObject);

					//returns the name of the application owning the object.
					strDisplayName = ((dynamic)comObject).Application.Name;
				}
				catch
				{ }

				// The exact match means an object whose application reports a different name is
				// skipped. One instance with several open workbooks can come back once per
				// workbook.
				if (strDisplayName == "Microsoft Excel")
				{
					//Return the Excel instance
					yield return comObject;
				}
			}
		}
	}
}
