/*
 * Turns document and recognition states into colors for the Android screens, using extension
 * methods that pick from a fixed palette of hex colors. Each method reduces a state to a few
 * buckets (good, bad, neutral) and returns the palette color for that bucket.
 */
using Android.Graphics;
using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Documents
{
	public static class AndroidColors
	{
		public static readonly Color ReportStatusGreen =  Color.ParseColor("#376F00");
		
		public static readonly Color Black = Color.ParseColor("#000000");

		public static readonly Color Red = Color.ParseColor("#CE0014");


		public static readonly Color TextDisableColor = Color.ParseColor("#9E9E9E");

		public static readonly Color InformationTextColor = Color.ParseColor("#999999");

		/// <summary>
		/// Eight hex digits are read as #AARRGGBB, so this is black with alpha 0xDE, slightly
		/// see-through.
		/// </summary>
		public static readonly Color TextColor = Color.ParseColor("#DE000000");

		public static readonly Color DocumentStatusBad = Color.ParseColor("#F57C00");

		public static readonly Color DocumentStatusGood= Color.ParseColor("#388E3C");

		public static readonly Color DocumentStatusNormal = Color.ParseColor("#A0A0A0");

		public static Color GetRecognitionStatusColor(this MobileDocumentRecognitionInfo info)
		{
			// Any UiState other than Done or Error, including values added later, falls through to
			// the neutral gray.
			switch (info.UiState)
			{
				case MobileDocumentRecognitionUiState.Done:
					return DocumentStatusGood;
				case MobileDocumentRecognitionUiState.Error:
					return DocumentStatusBad;
				default:
					return DocumentStatusNormal;
			}
		}
		public static Color GetDocumentStatusColor(this Document document)
		{
			// A document with no status gets Transparent, so no color shows, rather than the
			// neutral gray.
			if (!document.Status.HasValue)
				return Color.Transparent;

			switch (document.Status.Value.GetStatusLevel())
			{
				case DocumentStatusLevel.Bad:
					return DocumentStatusBad;
				case DocumentStatusLevel.Good:
					return DocumentStatusGood;
				// InProcess and any unlisted level both map to the same neutral gray.
				case DocumentStatusLevel.InProcess:
					return DocumentStatusNormal;
				default:
					return DocumentStatusNormal;
			}
		}
	}
}
