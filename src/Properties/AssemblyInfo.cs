/*
 * Assembly attributes the SDK does not generate from the project file. Title, company, product,
 * copyright and version are set in ALRAVIA.csproj.
 */
using System.Reflection;
using System.Runtime.InteropServices;

[assembly: AssemblyTrademark("IXREFEN")]

// The host creates the add-in class Connect through COM.
[assembly: ComVisible(true)]
