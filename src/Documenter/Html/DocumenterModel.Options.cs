/*
 * Holds a single enabled flag for a generation format. New instances start enabled, the copy
 * constructor takes the flag from another instance, and two instances are equal when their flags
 * match.
 */
using Devart.SytaTor.Documenter.Interfaces;

namespace Documenter.Html
{
	internal class FormatOptions : IGenerationFormatOptions
	{
		private bool isEnabled;

		public FormatOptions()
		{
			SetIsEnabled(true);
		}

		public FormatOptions(FormatOptions gs)
		{
			SetIsEnabled(gs.GetIsEnabled());
		}

		public bool GetIsEnabled()
		{
			return isEnabled;
		}

		public void SetIsEnabled(bool value)
		{
			isEnabled = value;
		}

		public void LoadFrom(object source)
		{
		}

		public override bool Equals(object obj)
		{
			FormatOptions other = obj as FormatOptions;
			// A null argument, or one that is not a FormatOptions, gives false.
			if (other != null && GetIsEnabled() == other.GetIsEnabled())
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
