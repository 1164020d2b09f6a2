// Stand-in for the maker's repository progress interface (Devart.SytaTor.Repository.IProgress).
using System;
using System.Threading;

namespace Devart.SytaTor.Repository
{
	public interface IProgress
	{
		CancellationToken CancellationToken { get; set; }

		int CurrentValue { get; set; }

		int MaxValue { get; set; }

		int StartValue { get; set; }

		void StartProgress(string title);

		void FinishProgress();

		void SetMessage(string message);

		void SetMessage(Exception exception);
	}
}
