/*
 * Registers the shell options with their default values, adding one only when a feature check
 * passes, and overrides two inherited defaults to true.
 */
namespace ShellOptions {
    using System.Runtime.CompilerServices;
    using Devart.Shell;
    using Devart.Shell.Studio;
    using yIhJRHq0kRnUUMKjhiS;

    [OptionGroup(Name = "Shell")]
    internal class ShellOptionGroup : StudioShellOptionGroup {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ShellOptionGroup() {
            this.AddOption(vcVjh1qu8o4EWWVnVMX.fNtR7HIxZ9(630), (object)MrKLSNhvyo25vSByGr.u7ahVMRdyGGTQtdq7t.Default);
            this.AddOption(vcVjh1qu8o4EWWVnVMX.fNtR7HIxZ9(660), (object)true);
            // Where the feature is unavailable, the group holds no such option at all.
            if (ServiceManager.Features.IsAvailable(vcVjh1qu8o4EWWVnVMX.fNtR7HIxZ9(698))) {
                this.AddOption(vcVjh1qu8o4EWWVnVMX.fNtR7HIxZ9(724), (object)true);
            }

            this.ChangeDefaultValue(vcVjh1qu8o4EWWVnVMX.fNtR7HIxZ9(772), (object)true);
            this.ChangeDefaultValue(vcVjh1qu8o4EWWVnVMX.fNtR7HIxZ9(818), (object)true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetDefaults() {
            // The base reset runs first so the true value set next is not overwritten by it.
            base.SetDefaults();
            this.SetValue(vcVjh1qu8o4EWWVnVMX.fNtR7HIxZ9(858), true);
        }
    }
}
