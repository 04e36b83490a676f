/*
 * Ordered list of picture slides that can itself be used as a what's-new item's content.
 */
using System.Collections.Generic;

namespace Kontur.Elba.Mobile.Core.DomainModel.ElbaContent
{
	public class WhatsNewPictureCollection : List<WhatsNewPicture>, IWhatsNewContent
	{
	}
}
