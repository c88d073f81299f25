namespace DorreVik.WinForms.Loader
{
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

/// <summary>
///		Brings a component's native worker into the process. The worker is embedded in the
///		assembly that compiles this file; it is written beside that assembly, where the
///		component's DllImport look-ups find it, and held loaded until terminated.
/// </summary>
internal class WorkerLoader
{
	private const int RTLD_NOW = 2;

	/// <summary>
	///     The library handle from dlopen, or zero while no worker is loaded.
	/// </summary>
	private IntPtr libraryHandle = IntPtr.Zero;

	/// <summary>
	///     Where the worker was, or is to be, extracted.
	/// </summary>
	private string extractionPath = "";

	[DllImport("libdl.so.2")]
	private static extern IntPtr dlopen(string fileName, int flags);

	[DllImport("libdl.so.2")]
	private static extern int dlclose(IntPtr handle);

	[DllImport("libdl.so.2")]
	private static extern IntPtr dlerror();

	/// <summary>
	///     Extracts the embedded worker beside the assembly, where it is missing, and loads it.
	/// </summary>
	/// <param name="workerName">The worker's file name, as the DllImport declarations name it.</param>
	/// <param name="componentGuid">The component's identifier.</param>
	/// <param name="resourceName">The name of the embedded resource that holds the worker.</param>
	/// <exception cref="WorkerLoaderException">The resource is missing or the worker fails to load.</exception>
	public void WorkerLoaderInitialize(string workerName, string componentGuid, string resourceName)
	{
		Assembly assembly = typeof(WorkerLoader).Assembly;
		extractionPath = Path.Combine(Path.GetDirectoryName(assembly.Location), workerName);

		// A worker already there may be mapped by this or another process, so it is never
		// written over.
		if (!File.Exists(extractionPath))
		{
			using (Stream resource = assembly.GetManifestResourceStream(resourceName))
			{
				if (resource == null)
				{
					throw new WorkerLoaderException("The worker resource " + resourceName + " was not found in " + assembly.FullName + ".");
				}
				try
				{
					using (FileStream file = File.Create(extractionPath))
					{
						resource.CopyTo(file);
					}
				}
				catch (Exception exc)
				{
					throw new WorkerLoaderException("The worker could not be written to " + extractionPath + ".", exc);
				}
			}
		}

		if (libraryHandle == IntPtr.Zero)
		{
			libraryHandle = dlopen(extractionPath, RTLD_NOW);
			if (libraryHandle == IntPtr.Zero)
			{
				throw new WorkerLoaderException("The worker " + extractionPath + " could not be loaded: " + Marshal.PtrToStringAnsi(dlerror()));
			}
		}
	}

	/// <summary>
	///     The path of the extracted worker.
	/// </summary>
	public string GetExtractionNameAndPath()
	{
		return extractionPath;
	}

	/// <summary>
	///     Releases the loaded worker.
	/// </summary>
	public void WorkerLoaderTerminate()
	{
		if (libraryHandle != IntPtr.Zero)
		{
			dlclose(libraryHandle);
			libraryHandle = IntPtr.Zero;
		}
	}
}
}
