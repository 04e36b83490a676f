using System;
using Kontur.Elba.Mobile.Core.DomainModel.ElbaContent;
using Kontur.Elba.Mobile.Core.Infrastructure;
using System.Collections.Generic;

namespace Kontur.Elba.Mobile.Core.Business.ElbaContent
{
    public class WhatsNewPictureViewData
    {
        public string Text { get; set; }
        public string FileName { get; set; }
        public bool ClipToBounds { get; set; }
        public bool IsFirst { get; set; }
        public bool IsLast { get; set; }
        
        public WhatsNewPictureViewData()
        {
        }

        /// <summary>
        /// Turns each picture into slide data in the collection's order and marks the first and
        /// last positions for the view. A null collection gives an empty array.
        /// </summary>
        public static WhatsNewPictureViewData[] FromWhatsNewPictureCollection(IWhatsNewPathResolver whatsNewPathResolver, WhatsNewPictureCollection whatsNewPictures, string mainTitle)
        {
            if(whatsNewPictures == null)
                return Array.Empty<WhatsNewPictureViewData>();

            var result = new List<WhatsNewPictureViewData>();
            for (int i = 0; i < whatsNewPictures.Count; i++)
            {
                var source = whatsNewPictures[i];
                // For 3 pictures with mainTitle "A", slide 0 gets the text "A" and IsFirst, slide
                // 2 gets IsLast, and slide 1 keeps its own text. A single picture is both first
                // and last. With a null mainTitle, every slide uses its source text.
                result.Add(new WhatsNewPictureViewData
                {
                    Text = mainTitle != null && i == 0 ? mainTitle : source.Text,
                    FileName = whatsNewPathResolver.GetFullPicturePath(source.FileName), 
                    ClipToBounds = source.ClipToBounds,
                    IsFirst = i == 0, 
                    IsLast = i == whatsNewPictures.Count - 1
                });
            }

            return result.ToArray();
        }
    }
}
