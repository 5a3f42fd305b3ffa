using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
[assembly: AssemblyTitle("Ralvorix Windows Service")]
[assembly: AssemblyDescription("Windows Service that checks for execute tasks and sends the information back to the central server.")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Ralvorix")]
[assembly: AssemblyProduct("LsEcho")]
[assembly: AssemblyCopyright("Copyright © Ralvorix 2017")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

// Setting ComVisible to false makes the types in this assembly not visible 
// to COM components.  If you need to access a type in this assembly from 
// COM, set the ComVisible attribute to true on that type.
[assembly: ComVisible(false)]

// The following GUID is for the ID of the typelib if this project is exposed to COM
[assembly: Guid("885fa974-5a96-4c50-b870-76d15f8cd0f0")]

// Version information for an assembly consists of the following four values:
//
//      Major Version
//      Minor Version 
//      Build Number
//      Revision
[assembly: AssemblyVersion("7.2.110.18")]
[assembly: AssemblyFileVersion("7.2.110.18")]
