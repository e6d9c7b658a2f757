using System;
using System.Threading;

namespace SOLTATRO.FieldWorks.Lfxpsx
{
	/// <summary>
	/// Base of the XPS utilities: the caller sets a utility's public fields, then runs it.
	/// </summary>
	abstract class XpsUtility
	{
		/// <summary>Does the utility's work; 1 on success.</summary>
		protected abstract int DoWork();

		/// <summary>
		/// Runs DoWork on an STA thread, as WPF needs, and returns its result; 0 when it throws.
		/// </summary>
		public int Run()
		{
			int result = 0;
			var thread = new Thread(() =>
			{
				try
				{
					result = DoWork();
				}
				catch (Exception)
				{
					result = 0;
				}
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			thread.Join();
			return result;
		}
	}
}
