/*
 * Runs the product's license validation until it succeeds once, then decides on termination.
 * CheckLicense skips the work when disabled or already passed, and runs validation on the
 * SyncInvoke thread when that is required. When no evaluation form is shown, it passes a value
 * from 1 to 5 on. Reset clears the flag so the next call validates again.
 */
namespace TrialEvaluation {
    using System;
    using System.Runtime.CompilerServices;
    using BlFLIZqxscxGBQIZLP9;
    using Devart.Common;
    using Devart.SytaTor.Trial;
    using Devart.Shell;
    using G0Ivf6q9eSMO9Ytnb8N;
    using qHS0Qf0XT9jIKo5Rir;
    using vFxBduqql3DkBcCZ1il;

    internal class TrialChecker : TrialCheckerBase {
        private bool licenseChecked;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CheckLicense(IProductInfo product, bool enabled) {
            if (this.licenseChecked || !enabled) {
                return;
            }

            if (LicenseUtils.ShowEvaluationForm || wixxuYqa5wV4mpedEGw.OXfwvpsTNb()) {
                if (ServiceManager.SyncInvoke != null && ServiceManager.SyncInvoke.InvokeRequired) {
                    // Marshalled so the validation runs on the thread that SyncInvoke targets,
                    // with the flag set from its result.
                    ServiceManager.SyncInvoke.Invoke(new Action(() => this.licenseChecked = LicenseValidator.bfreGUtXq8(product)), null);
                } else {
                    this.licenseChecked = LicenseValidator.bfreGUtXq8(product);
                }
            }

            int num = LicenseUtils.MrbEMEyk6b();
            if (!LicenseUtils.ShowEvaluationForm && num > 0 && num <= 5) {
                S1k713qyHjOivDikUSg.VOLVwu55kx().vRPVyXWxBC(num);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Reset() {
            this.licenseChecked = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Terminate(string message) {
            if (!this.licenseChecked && wixxuYqa5wV4mpedEGw.ydow8sc725()) {
                return;
            }

            string text = string.Empty;
            if (!string.IsNullOrEmpty(message)) {
                text = LicenseUtils.wFtwmVZXdM(message);
            }

            if (LicenseUtils.TerminateProcess) {
                // Exit code 20 ends the process at once. Otherwise the caller receives an
                // OperationCanceledException carrying the converted message, which is empty when
                // message was null or empty.
                UnsafeNativeMethods.TerminateProcess(UnsafeNativeMethods.GetCurrentProcess(), 20u);
            } else {
                throw new OperationCanceledException(text);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TrialChecker() {
        }
    }
}
