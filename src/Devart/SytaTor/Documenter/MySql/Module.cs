/*
 * Declares the documenter module for the MySQL provider, identified by a fixed GUID and tied to
 * the Documenter feature.
 */
using System;
using System.Data.Common;
using System.Runtime.InteropServices;


namespace Devart.SytaTor.Documenter.MySql
{
    using Devart.Shell;

    [Guid("1DAB9217-AB6C-4DA3-B183-B48B074F7993")]
    [Module("1DAB9217-AB6C-4DA3-B183-B48B074F7993", false, Feature = "Documenter")]
    public class Module : DocumenterModule
    {
        // Methods

        public Module()
            : base(Devart.SytaTor.Constants.MySqlProviderId)
        {
        }

        /// <summary>
        /// Adds nothing to attaching beyond the base behaviour.
        /// </summary>
        public override void Attach()
        {
            base.Attach();
        }
    }
}
