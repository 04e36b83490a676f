/*
 * Holds the content the app shows: three arrays filled from the server, plus a fixed list of three
 * built-in courses. The arrays start empty rather than null, so IsEmpty and the provider's LINQ
 * queries work before anything is loaded. The provider serializes instances to storage and
 * restores them from it.
 */
namespace Kontur.Elba.Mobile.Core.MarketingContent
{
    using Kontur.Elba.Mobile.Core.Helpers;

    public class ElbaContent
    {
        public NewsContentItem[] News { get; set; } = new NewsContentItem[0];

        public HelpArticleContentItem[] HelpArticles { get; set; } = new HelpArticleContentItem[0];

        public YoutubeContentItem[] YoutubeItems { get; set; } = new YoutubeContentItem[0];

        /// <summary>
        /// The descriptions join the lesson count to its neighbouring words with the non-breaking
        /// space from nbsp, so a line break cannot separate the number from them.
        /// </summary>
        public readonly ElbaContentItem[] Courses = new ElbaContentItem[3]
                {
                     new ElbaContentItem { Title = "Курс молодого ИП", Description = "7 текстовых уроков для старта бизнеса", Link = "https://school.example/courses/537-kurs-molodogo-ip-tekstovye-uroki?utm_source=mobile_app&utm_medium=kurs&utm_campaign=start", LocalImage = "content_course_start" },
                     new ElbaContentItem { Title = "Курс молодого работодателя", Description = $"Начните работать с сотрудниками за{nbsp}11{nbsp}уроков", Link = "https://school.example/courses/434-kurs-nachinayushego-rabotodatelya?utm_source=mobile_app&utm_medium=kurs&utm_campaign=rbtd", LocalImage = "content_course_boss" },
                     new ElbaContentItem { Title = "Курс по онлайн-кассам", Description = $"Расставим кассы по полочкам за{nbsp}8{nbsp}уроков", Link = "https://school.example/courses/433-kurs-po-onlajn-kassam?utm_source=mobile_app&utm_medium=kurs&utm_campaign=kassy", LocalImage = "content_course_kassy" }
                };

        public bool IsEmpty()
        {
            // Courses are not checked, so content holding only the built-in courses counts as
            // empty, and ItsTimeForUpdate then always asks for a reload.
            return this.News.IsEmpty() && this.HelpArticles.IsEmpty() && this.YoutubeItems.IsEmpty();
        }

        private static string nbsp => "\u00A0";
    }
}
