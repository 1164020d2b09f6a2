namespace LicensingServiceClient {
    using System;
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.ServiceModel;
    using System.ServiceModel.Description;
    using System.Threading.Tasks;
    using Devart.LicensingService;
    using fyFOTVdZSIg5HfMHEa;
    using FqGRUdiQ4CtTrk6bT6;
    using jZOnXV8U9dClyiUFjw;
    using tGGqIJ13rb2dKthrI6;

    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    internal class LicensingClient : ClientBase<DevartLicensing>, DevartLicensing {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public LicensingClient() {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LicensingClient(ServiceEndpoint e) : base(e) {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LisenseStatus GetProductLicenseStatus(LicenseStatusRequest e) {
            return this.Channel.GetProductLicenseStatus(e);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<LisenseStatus> GetProductLicenseStatusAsync(LicenseStatusRequest e) {
            return this.Channel.GetProductLicenseStatusAsync(e);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LicenseResult GetProductLicense(string e, string o, string t, string @as, Version by) {
            return this.Channel.GetProductLicense(e, o, t, @as, by);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<LicenseResult> GetProductLicenseAsync(string e, string o, string t, string @as, Version by) {
            return this.Channel.GetProductLicenseAsync(e, o, t, @as, by);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LicenseResult GetProductLicenseByRequest(LicenseRequest e) {
            return this.Channel.GetProductLicenseByRequest(e);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<LicenseResult> GetProductLicenseByRequestAsync(LicenseRequest e) {
            return this.Channel.GetProductLicenseByRequestAsync(e);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeactivateProductLicense(DeactivationRequest e) {
            this.Channel.DeactivateProductLicense(e);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task DeactivateProductLicenseAsync(DeactivationRequest e) {
            return this.Channel.DeactivateProductLicenseAsync(e);
        }
    }
}
