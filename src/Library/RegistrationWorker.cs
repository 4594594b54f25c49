/*
 * Registers and unregisters type assemblies in the TypeAssemblyManager held by the registry in a
 * given folder, first copying each assembly and its same-folder dependencies into the running
 * application's folder. BeginWork must come before Register or Unregister, because it fetches or
 * creates the manager that both update. EndWork clears the manager, so later calls fail on a null
 * reference, and their catch blocks report that failure as an error. Register and Unregister
 * report every failure through the IResultOutput instead of throwing. The verbose flag adds nested
 * start, per-assembly and completion messages.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using IxdaLio.Registrar;
using IxdaLio.ToolBox.Utility;
using IxdaLio.Utility;

namespace IxdaLio.DrariRix.Library
{
	/// <summary>
	/// Registration Worker class.
	/// </summary>
	[Description( "Registration Worker class." )]
	public class RegistrationWorker
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		[Description( "Constructor." )]
		public RegistrationWorker( string registryFolder, IResultOutput output, bool verboseOutput )
		{
			// Only stores the arguments; no registry or file access happens until BeginWork and
			// Register or Unregister.
			this.registryFolder = registryFolder;
			this.output = output;
			this.verboseOutput = verboseOutput;
		}

		/// <summary>
		/// Begins the work of registration (primes the worker).
		/// </summary>
		[Description( "Begins the work of registration (primes the worker)." )]
		public void BeginWork()
		{
			// The as cast yields null when the lookup returns null or an object of another type;
			// in either case a new manager is created and added to the folder's registry.
			typeAssemblyManager = RegistrationManager.GetRegistryComponents( registryFolder )[ "TypeAssemblyManager" ] as TypeAssemblyManager;
			if ( typeAssemblyManager == null )
			{
				typeAssemblyManager = new TypeAssemblyManager();
				RegistrationManager.AddRegistryComponent( registryFolder, typeAssemblyManager as IRegistryComponent );
			}

			// This Indent pairs with the Unindent in EndWork, so BeginWork and EndWork must be
			// called in pairs to keep the output nesting balanced.
			if ( verboseOutput )
			{
				output.OutputResult( ResultOutputType.Information, "Registration started" );
				output.Indent();
			}
		}

		/// <summary>
		/// Copy the referenced assembly to the application's folder recursively.
		/// </summary>
		[Description( "Copy the referenced assembly to the application's folder recursively." )]
		private void CopyReferencedAssemblyToFolder( string sourceAssembly )
		{
			bool copyFiles = true;
			if ( File.Exists( Path.Combine( Folder, Path.GetFileName( sourceAssembly ) ) ) )
			{
				Version referencedVersion = new Version( FileVersionInfo.GetVersionInfo( Path.Combine( Folder, Path.GetFileName( sourceAssembly ) ) ).FileVersion );
				Version version = new Version( FileVersionInfo.GetVersionInfo( sourceAssembly ).FileVersion );
				if ( referencedVersion >= version )
				{
					if ( referencedVersion == version )
					{
						copyFiles = false;
					}
					else
					{
						copyFiles = false;
					}
				}
			}

			// The source assembly is loaded even when nothing is copied, because its references
			// are still walked below.
			Assembly assembly = Assembly.Load( new AssemblyName() { CodeBase = sourceAssembly } );

			if ( copyFiles )
			{
				// Every module of the assembly is copied, not only the manifest file.
				foreach ( Module module in assembly.GetModules() )
				{
					string referencedAssemblyLocation = Path.Combine( Folder, Path.GetFileName( module.FullyQualifiedName ) );
					if ( File.Exists( referencedAssemblyLocation ) )
					{
						int index = 0;
						// An existing target file is renamed aside instead of being overwritten.
						// If deleteMe_A.dll is already taken, the loop tries deleteMe_0_A.dll,
						// then deleteMe_1_A.dll, and so on until a free name is found.
						string tempDeleteMePath = Path.Combine( Folder, @"deleteMe_" + Path.GetFileName( module.FullyQualifiedName ) );
						while ( File.Exists( tempDeleteMePath ) )
						{
							tempDeleteMePath = Path.Combine( Folder, "deleteMe_" + index++.ToString() + "_" + Path.GetFileName( module.FullyQualifiedName ) );
						}

						File.Move( referencedAssemblyLocation, tempDeleteMePath );
						try
						{
							// Hiding the renamed file is optional, so any failure here is ignored.
							File.SetAttributes( tempDeleteMePath, File.GetAttributes( tempDeleteMePath ) | FileAttributes.Hidden );
						}
						catch
						{
						}
					}

					File.Copy( module.FullyQualifiedName, referencedAssemblyLocation, true );
				}
			}

			// reference the refrenced assembly to load all of the other referenced assemblies
			foreach ( AssemblyName refrencedAssemblyName in assembly.GetReferencedAssemblies() )
			{
				// Only references whose assembly path matches the source assembly's directory
				// (compared case-insensitively) are followed recursively, so dependencies shipped
				// beside it are copied too. References resolved from elsewhere are left alone.
				Assembly refrencedAssembly = Assembly.Load( refrencedAssemblyName );
				if ( AssemblyLocationHelper.GetAssemblyLocation( refrencedAssembly ) != null &&
					AssemblyLocationHelper.GetAssemblyPath( refrencedAssembly ).ToLower() == Path.GetDirectoryName( sourceAssembly ).ToLower() )
				{
					CopyReferencedAssemblyToFolder( AssemblyLocationHelper.GetAssemblyLocation( refrencedAssembly ) );
				}
			}
		}

		/// <summary>
		/// Ends the work of registration (completes the worker).
		/// </summary>
		[Description( "Ends the work of registration (completes the worker)." )]
		public void EndWork()
		{
			// Once the manager is cleared, Register or Unregister reach a null manager inside
			// their try blocks and report it as an error.
			typeAssemblyManager = null;

			if ( verboseOutput )
			{
				output.Unindent();
				output.OutputResult( ResultOutputType.Information, "Registration completed" );
			}
		}

		/// <summary>
		/// Ensures the given assembly is local to the application.
		/// </summary>
		[Description( "Ensures the given assembly is local to the application." )]
		private string EnsureAssemblyIsLocal( string assemblyLocation )
		{
			// A path already in Folder (compared case-insensitively) is returned unchanged;
			// otherwise the result is the path of the copy in Folder.
			string localAssemblyLocation = assemblyLocation;

			try
			{
				if ( Path.GetDirectoryName( assemblyLocation ).ToLower() != Folder.ToLower() )
				{
					CopyReferencedAssemblyToFolder( assemblyLocation );

					localAssemblyLocation = Path.Combine( Folder, Path.GetFileName( assemblyLocation ) );
				}
			}
			finally
			{
				// Runs even when copying throws. It deletes every deleteMe_ file in Folder,
				// including ones left by earlier calls. A delete that fails is skipped, and the
				// file stays there for a later call to try again.
				string[] deletedReferencedAssemblies = Directory.GetFiles( Folder, "deleteMe_*" );
				foreach ( string deletedAssemblyLocation in deletedReferencedAssemblies )
				{
					try
					{
						File.Delete( deletedAssemblyLocation );
					}
					catch
					{
					}
				}
			}

			return localAssemblyLocation;
		}

		/// <summary>
		/// The folder where the application is running.
		/// </summary>
		[Description( "The folder where the application is running." )]
		private string Folder
		{
			get
			{
				// Computed on every access rather than cached.
				return AssemblyLocationHelper.GetAssemblyPath();
			}
		}

		/// <summary>
		/// Registers the type assembly at the given location.
		/// </summary>
		[Description( "Registers the type assembly at the given location." )]
		public void Register( string assemblyLocation )
		{
			try
			{
				// A failure here ends the call after reporting an error. No Unindent is needed
				// because nothing has been indented yet.
				assemblyLocation = EnsureAssemblyIsLocal( assemblyLocation );
			}
			catch ( System.Exception ex )
			{
				output.OutputResult( ResultOutputType.Error, string.Format( "{0} exception caught : {1}", assemblyLocation, ex.Message ) );
				return;
			}

			try
			{
				if ( verboseOutput )
				{
					output.OutputResult( ResultOutputType.Information, string.Format( "Assembly: {0}", assemblyLocation ) );
					output.Indent();
				}

				// A null result is turned into an exception so it is reported through the same
				// catch block as other failures.
				Assembly assembly = AssemblyLoader.Load( assemblyLocation );
				if ( assembly == null )
				{
					throw new Exception( "Could not load assembly" );
				}

				ElementTypeAssembly elementTypeAssembly = new ElementTypeAssembly();
				if ( verboseOutput )
				{
					// LoadFromAssembly gets an output to write to only in verbose mode.
					elementTypeAssembly.LoadFromAssembly( assembly, output );
				}
				else
				{
					elementTypeAssembly.LoadFromAssembly( assembly, null );
				}

				// Entries are keyed by assembly name, so registering the same assembly again
				// replaces its entry instead of adding a second one.
				if ( typeAssemblyManager.TypeAssemblies.Contains( elementTypeAssembly.AssemblyName ) )
				{
					typeAssemblyManager.TypeAssemblies[ elementTypeAssembly.AssemblyName ] = elementTypeAssembly;
				}
				else
				{
					typeAssemblyManager.TypeAssemblies.Add( elementTypeAssembly.AssemblyName, elementTypeAssembly );
				}

				if ( verboseOutput )
				{
					output.OutputResult( ResultOutputType.Success, string.Format( "Assembly registered, {0} instance types and {1} element types registered", elementTypeAssembly.InstanceTypes.Count, elementTypeAssembly.ElementTypes.Count ) );
				}
				else
				{
					output.OutputResult( ResultOutputType.Success, string.Format( "Register: {0}, {1} instance types and {2} element types registered", Path.GetFileName( assembly.Location ), elementTypeAssembly.InstanceTypes.Count, elementTypeAssembly.ElementTypes.Count ) );
				}
			}
			catch ( System.Exception ex )
			{
				output.OutputResult( ResultOutputType.Error, string.Format( "{0} exception caught : {1}", assemblyLocation, ex.Message ) );
			}
			finally
			{
				// Balances the Indent at the top of the try and runs on both success and failure.
				if ( verboseOutput )
				{
					output.Unindent();
				}
			}
		}

		/// <summary>
		/// Unregisters the type assembly at the given location.
		/// </summary>
		[Description( "Unregisters the type assembly at the given location." )]
		public void Unregister( string assemblyLocation )
		{
			try
			{
				assemblyLocation = EnsureAssemblyIsLocal( assemblyLocation );
			}
			catch ( System.Exception ex )
			{
				output.OutputResult( ResultOutputType.Error, string.Format( "{0} exception caught : {1}", assemblyLocation, ex.Message ) );
				return;
			}

			try
			{
				if ( verboseOutput )
				{
					output.OutputResult( ResultOutputType.Information, string.Format( "Assembly: {0}", assemblyLocation ) );
					output.Indent();
				}

				Assembly assembly = AssemblyLoader.Load( assemblyLocation );
				if ( assembly == null )
				{
					throw new Exception( "Could not load assembly" );
				}

				// Removes by the assembly's simple name, as returned by GetName().Name; nothing
				// else about the entry is checked.
				typeAssemblyManager.TypeAssemblies.Remove( assembly.GetName().Name );

				if ( verboseOutput )
				{
					output.OutputResult( ResultOutputType.Success, string.Format( "Assembly unregistered" ) );
				}
				else
				{
					output.OutputResult( ResultOutputType.Success, string.Format( "Unregister: {0}", Path.GetFileName( assembly.Location ) ) );
				}
			}
			catch ( System.Exception ex )
			{
				output.OutputResult( ResultOutputType.Error, string.Format( "{0} exception caught : {1}", assemblyLocation, ex.Message ) );
			}
			finally
			{
				if ( verboseOutput )
				{
					output.Unindent();
				}
			}
		}

		/// <summary>
		/// The result output handler.
		/// </summary>
		[Description( "The result output handler." )]
		private IResultOutput output;

		/// <summary>
		/// The folder for the registry file.
		/// </summary>
		[Description( "The folder for the registry file." )]
		private string registryFolder;

		/// <summary>
		/// The type assembly manager.
		/// </summary>
		[Description( "The type assembly manager." )]
		private TypeAssemblyManager typeAssemblyManager;

		/// <summary>
		/// The verbose output flag.
		/// </summary>
		[Description( "The verbose output flag." )]
		private bool verboseOutput;
	}
}
