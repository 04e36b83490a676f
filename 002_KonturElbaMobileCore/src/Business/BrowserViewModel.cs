/*
 * Holds a page address for a browser screen, hands it to an IUrlOpener and then closes the screen.
 * Init must run first: it copies the address, the login-page flag and an optional delegate that
 * yields the address asynchronously. OpenUrlInBrowserAsync uses that delegate in place of
 * CurrentUrl when one is set.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.UI;

namespace Kontur.Elba.Mobile.Core.Business
{
	public class BrowserViewModel : ElbaViewModel, IInitableModel<BrowserViewModel.InitData>
	{
		private readonly IUrlOpener urlOpener;
		private Func<Task<string>> getUrlDelegate;

		public string CurrentUrl { get; set; }

		/// <summary>
		/// The first page is a login to the web: once it has led on, it leaves the page's history.
		/// </summary>
		public bool RemoveAuthorizationPage { get; private set; }

		public BrowserViewModel(IUrlOpener urlOpener)
		{
			this.urlOpener = urlOpener;
		}

		public void Init(InitData data)
		{
			CurrentUrl = data.Url;
			RemoveAuthorizationPage = data.RemoveAuthorizationPage;
			getUrlDelegate = data.GetUrlDelegate;
		}

		public async Task<IActionResult> OpenUrlInBrowserAsync()
		{
			// A delegate given to InitData takes priority, so CurrentUrl is ignored whenever one
			// was supplied.
			if (getUrlDelegate != null)
			{
				await urlOpener.OpenUrl(getUrlDelegate, false, false, false);
			}
			else
			{
				urlOpener.OpenUrl(CurrentUrl, false, false, false);
			}
			
			return Close();
		}

		public class InitData
		{
			public string Url { get; }
			
			public Func<Task<string>> GetUrlDelegate { get; }

			public bool RemoveAuthorizationPage { get; set; }

			public InitData(string url, Func<Task<string>> getUrlDelegate = null)
			{
				Url = url;
				GetUrlDelegate = getUrlDelegate;
			}
		}
	}
}
