/*
 * Abstract base for the app's fragment screens. Subclasses must supply back-press handling, FAB
 * and FAB-background clicks, selection and deselection hooks, the bound view model and the FAB and
 * filter-mode flags. The header search, filter and multiselect flags default to false unless
 * overridden.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;

namespace Kontur.Elba.Mobile.AndroidElba.Screens
{
	public abstract class BaseElbaFragment : Fragment
	{
		public Action AfterScatter;
		public Action<string> OnTitleChanged;

		public bool IsCurrent { get; set; }
		
		public abstract bool OnBackPressed();
		public abstract void ClickOnFABBackground();
		public abstract void ClickOnFAB();

		public virtual bool ShowSearchViewInHeader => false;
		public virtual bool ShowFilterViewInHeader => false;
		public virtual bool ShowMultiselectViewInHeader => false;
		public virtual bool EnableMultiselectViewInHeader => false;
		public virtual bool MultiselectViewInHeaderGrayed => false;
		public abstract bool ModelInited { get; }
		public abstract void OnDeselected();
		public abstract Task OnSelected();
		public abstract ElbaViewModel GetModel();
		public abstract bool ShowFAB { get; }
		public abstract bool InFilterMode { get; }

		/// <summary>
		/// Reads as never in multiselect mode, and the setter discards any assigned value. Only a
		/// subclass that overrides both accessors can enter multiselect mode.
		/// </summary>
		public virtual bool InMultiselectMode
		{
			get => false;
			set
			{
			}
		}
	}
}
