/*
 * Declares a provider module with a fixed identifier and the "Provider" feature. It adds no
 * members and only supplies an empty constructor, so all its behavior comes from
 * MySqlProviderModule.
 */
#region Usings

using Devart.Data;
using Devart.SytaTor.MySql.MessageCenter;
using Devart.SytaTor.MySql.Monitor;
using Devart.SytaTor.MySql.Profiler.Studio;
using Devart.SytaTor.MySql.Properties;
using Devart.SytaTor.MySql.SchemaCompare;
using Devart.SytaTor.MySql.Studio.MessageCenter;
using Devart.SytaTor.MySql.VisualQueryBuilder;
using Devart.SytaTor.MySql.VisualQueryBuilder.Studio;
using Devart.SytaTor.Shell.Actions;
using Devart.Shell;
using Devart.Shell.Actions;
using Devart.Shell.Resources;
using Devart.Shell.Studio;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

#endregion

namespace Devart.SytaTor.MySql.Studio
{
	/// <summary>
	/// The module attribute and the COM Guid attribute below carry the same identifier string.
	/// </summary>
	[ModuleAttribute("B593D99D-094E-4BFE-BE32-A52744872D82", true, Feature = "Provider")]
    [System.Runtime.InteropServices.Guid("B593D99D-094E-4BFE-BE32-A52744872D82")]
    public sealed class MySqlDocumenterProviderModule : MySqlProviderModule
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MySqlDocumenterProviderModule()
        {
        }
    }
}
