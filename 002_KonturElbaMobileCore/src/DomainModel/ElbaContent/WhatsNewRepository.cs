/*
 * Serves the built-in what's-new items to the current user and tracks which ones they have read.
 * Items come from the static WhatsNewContentStub array. Each enumeration of content filters them
 * by pin-code availability and user type, so results follow the current settings. Read state lives
 * in per-user WhatsNewItemState rows in userScope. Marking an item read saves the row first and
 * then pushes a MarkAsReadWhatsNewCommand to the server. The daily-item and unread-count queries
 * return null or zero when no user context is set.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Synchronization.Commands;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Infrastructure.PinCode;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.Core.DomainModel.ElbaContent
{
	public class WhatsNewRepository : IWhatsNewRepository
	{
		private readonly IUserScope userScope;
		private readonly IUserContext userContext;
		private readonly IServer server;
		private readonly IAbonentContext abonentContext;
		private readonly PinCodeSettingsStore pinCodeSettingsStore;

		/// <summary>
		/// Expression-bodied, so each access builds a new lazy query, and the pin-code store and
		/// user type are read during enumeration rather than once. Managers see only items flagged
		/// IsAvailableForManager; other user types see every available item.
		/// </summary>
		private IEnumerable<WhatsNewItem> content => WhatsNewContentStub.GetContent(x =>
			CheckAvailability(x.Available) && (abonentContext.GetUserType() != MobileUserType.Manager || x.IsAvailableForManager));

		public WhatsNewRepository(IUserScope userScope, IUserContext userContext, IServer server, IAbonentContext abonentContext, PinCodeSettingsStore pinCodeSettingsStore)
		{
			this.userScope = userScope;
			this.userContext = userContext;
			this.server = server;
			this.abonentContext = abonentContext;
			this.pinCodeSettingsStore = pinCodeSettingsStore;
		}

		/// <summary>
		/// Searches visible items only. Single throws when the id is unknown or its item is
		/// filtered out for this user, for example the pin-code item once a pin code is turned on.
		/// </summary>
		public WhatsNewItem GetById(Guid id)
		{
			return content.Single(x => x.Id == id);
		}

		/// <summary>
		/// Newest Date first; items with equal dates keep the stub array's order because
		/// OrderByDescending is stable.
		/// </summary>
		public IEnumerable<WhatsNewItem> GetAll()
		{
			return content.OrderByDescending(x => x.Date);
		}

		public void MarkAsRead(Guid id)
		{
			var state = userScope.Select<WhatsNewItemState>().OrderByDescending(x => x.RemoteRevision).FirstOrDefault(x => x.WhatsNewId == id);
			// A missing state becomes a fresh, not yet saved row; the id is not checked against
			// content, so a state can be stored for any id.
			if (state == null)
				state = new WhatsNewItemState {WhatsNewId = id};

			// An item already read causes no save and no push, so repeated calls send only one
			// command.
			if (!state.IsRead)
			{
				state.IsRead = true;
				userScope.Save(state);

				// The local save comes before the push, so the read flag is already stored even if
				// the push throws.
				server.Push(new MarkAsReadWhatsNewCommand(new[] {id}));
			}
		}

		public void MarkAllAsRead()
		{
			// All states are loaded once into an array, so the loop below touches storage only to
			// save.
			var readedItems = userScope.Select<WhatsNewItemState>().ToArray();

			var ids = new List<Guid>();
			// Only items currently visible to this user are marked, so items filtered out for them
			// stay unread.
			foreach (var id in content.Select(x => x.Id))
			{
				// When one item has more than one stored state, the one with the highest
				// RemoteRevision wins, as in MarkAsRead.
				var state = readedItems.OrderByDescending(x => x.RemoteRevision).FirstOrDefault(x => x.WhatsNewId == id) ?? new WhatsNewItemState { WhatsNewId = id};

				if (!state.IsRead)
				{
					state.IsRead = true;
					userScope.Save(state);
					ids.Add(id);
				}
			}

			// Sends one batched command for all newly read ids, and nothing at all when every item
			// was already read.
			if (ids.Count > 0)
				server.Push(new MarkAsReadWhatsNewCommand(ids));
		}

		/// <summary>
		/// Picks at most one unread item to show per day, optionally limited to a topic.
		/// </summary>
		public WhatsNewItem GetTodayUnreadWhatsNewItemOrDefault(WhatsNewTopic topic = WhatsNewTopic.Undefined)
		{
			if (!userContext.GetOrDefault().HasValue)
				return null;

			// Undefined means no topic filter; otherwise an item matches when its Topic shares any
			// flag bit with topic.
			var todayItems = content.Where(x => topic == WhatsNewTopic.Undefined || (x.Topic & topic) != 0).OrderByDescending(x => x.Date);
			// Only states flagged IsRead take part; unread rows are ignored.
			var readedItems = userScope.Select<WhatsNewItemState>().Where(x => x.IsRead).ToArray();

			// Finds the newest item not read before today. An item read today still qualifies
			// here, so the next line can detect it.
			var firstTodayItem = todayItems.FirstOrDefault(x => !readedItems.Any(p => !IsToday(p) && p.WhatsNewId == x.Id));
			// If the chosen item was read today, the method returns null instead of moving on to
			// the next item, which caps the result at one item per day. Example: newest A read
			// yesterday, B read today; A is skipped, B is chosen, B has a today state, so the
			// result is null; had B been unread, B would be returned.
			var hasReadedItemToday = readedItems.Any(x => IsToday(x) && x.WhatsNewId == firstTodayItem?.Id);

			return firstTodayItem != null && !hasReadedItemToday
				? firstTodayItem
				: null;

			// A state counts as today when its Created stamp is strictly after
			// DateTimeHelpers.Today.
			bool IsToday(WhatsNewItemState itemState)
			{
				return itemState.Created > DateTimeHelpers.Today;
			}
		}

		public int GetUnreadCount(WhatsNewTopic topic = WhatsNewTopic.Undefined)
		{
			if (!userContext.GetOrDefault().HasValue)
				return 0;

			// The states are materialized once, but the Select over that array runs again for each
			// Contains call in the count below.
			var currentReadedWhatsNewItemIds = userScope
				.Select<WhatsNewItemState>().Where(x => x.IsRead).ToArray()
				.Select(x => x.WhatsNewId);

			// Counts visible items that have no read state and match the topic, using the same
			// flag rule as the daily item.
			return content.Count(x => !currentReadedWhatsNewItemIds.Contains(x.Id) && (topic == WhatsNewTopic.Undefined || (x.Topic & topic) != 0));
		}

		/// <summary>
		/// Items marked PincodeNotSet are offered only while no pin code is turned on; every other
		/// availability value passes.
		/// </summary>
		private bool CheckAvailability(WhatsNewAvailability available)
		{
			if (available == WhatsNewAvailability.PincodeNotSet)
				return !pinCodeSettingsStore.IsTurnedOn();
			return true;
		}

		/// <summary>
		/// Fixed item list held in one static array that is built once; the array order matters
		/// only for items with equal dates.
		/// </summary>
		static class WhatsNewContentStub
		{
			static readonly WhatsNewItem[] content = new[]
			{
				new WhatsNewItem
				{
					Id = new Guid("56c17bab-ce7a-4d48-9579-0d118fe93356"),
					Date = new DateTime(2021, 9, 15),
					Title = "Добавляйте QR-код на счета",
					BannerImage = "banner_smiles.png",
					IsAvailableForManager = true,
					Topic = WhatsNewTopic.Documents,
					Content = new WhatsNewHtmlContent("bill_qr.html")
				},
				new WhatsNewItem
				{
					Id = new Guid("fb04e477-19d8-48a0-8d8a-a5cedfa7361c"),
					Date = new DateTime(2021, 7, 15),
					Title = "Теперь распознаём входящие документы PDF, DOC и\u00A0DOCX",
					BannerImage = "banner_recognition.png",
					IsAvailableForManager = true,
					Topic = WhatsNewTopic.DocumentsIncoming,
					Content = new WhatsNewSinglePicture("recognition_new.png")
				},
				new WhatsNewItem
				{
					Id = new Guid("026C8399-993A-4919-841A-7E55982E40FB"),
					Date = new DateTime(2021, 7, 7),
					Title = "Создайте код на\u00A0вход в\u00A0приложение",
					IsAvailableForManager = true,
					Topic = WhatsNewTopic.PinCode,
					Available = WhatsNewAvailability.PincodeNotSet,
					CustomTryButtonText = "Придумать код",
					Content = new WhatsNewSinglePicture("pincode.png", "Чтобы защитить свои данные", true)
				},
				new WhatsNewItem
				{
					Id = new Guid("AD6F6244-E689-4A3E-8AAD-FA96CC349511"),
					Date = new DateTime(2021, 3, 1),
					Title = "Распознаём входящий счёт, накладную или акт по фото",
					BannerImage = "banner_photo.png",
					IsAvailableForManager = true,
					Topic = WhatsNewTopic.DocumentsIncoming,
					Content = new WhatsNewPictureCollection
					{
						new WhatsNewPicture("", "recognition_01.png"),
						new WhatsNewPicture("В разделе «Документы» перейдите на вкладку «Входящие»", "recognition_02.png"),
						new WhatsNewPicture("Добавьте новый акт или накладную", "recognition_03.png"),
						new WhatsNewPicture("Загрузите сканы или фотографии", "recognition_04.png"),
					}
				},
				new WhatsNewItem
				{
					Id = new Guid("F50BF830-76B0-4250-9B59-0B568E38A12B"),
					Date = new DateTime(2021, 1, 1),
					Title = "Умеем формировать документы по своим шаблонам",
					BannerImage = "banner_template.png",
					IsAvailableForManager = true,
					Topic = WhatsNewTopic.Documents,
					Content = new WhatsNewPictureCollection
					{
						new WhatsNewPicture("", "template_01.png"),
						new WhatsNewPicture(@"В разделе «Документы» перейдите на вкладку «Исходящие»", "template_02.png"),
						new WhatsNewPicture("Нажмите на кнопку «Другой документ» и выберите нужный шаблон", "template_03.png"),
						new WhatsNewPicture(@"Заполните поля и нажмите «Сохранить»", "template_end.png"),
					}
				},
				new WhatsNewItem
				{
					Id = new Guid("48CEAFBC-D7A5-4260-A442-933A75391D83"),
					Date = new DateTime(2021, 6, 27),
					Title = "Поможем создать\nи оплатить платёжку",
					Topic = WhatsNewTopic.PlannedPayments,
					Content = new WhatsNewPictureCollection
					{
						new WhatsNewPicture("", "payment_01.png"),
						new WhatsNewPicture(@"Перейдите в раздел «Платёжки» и нажмите «Создать платёжку»", "payment_02.png"),
						new WhatsNewPicture("Заполните поля платёжки и нажмите «Оплатить»", "payment_03.png"),
						new WhatsNewPicture("Выберите способ оплаты", "payment_04.png"),
					}
				},
				new WhatsNewItem
				{
					Id = new Guid("6C392203-764E-4454-8461-AC659B33755E"),
					Date = new DateTime(2021, 5, 10),
					Title = "Можно добавить все контакты контрагентов",
					IsAvailableForManager = true,
					Topic = WhatsNewTopic.Contractors,
					Content = new WhatsNewPictureCollection
					{
						new WhatsNewPicture("", "contacts_01.png"),
						new WhatsNewPicture(@"Перейдите в раздел «Контрагенты» и выберите нужного контрагента", "contacts_02.png"),
						new WhatsNewPicture("В разделе «Контакты» нажмите «Добавить контакт»", "contacts_03.png"),
						new WhatsNewPicture(@"Заполните те реквизиты, которые хотите добавить. Нажмите «Добавить»", "contacts_04.png"),
						new WhatsNewPicture("Если контактов много, снова нажмите на «Добавить контакт»", "template_end.png"),
					}
				},
				new WhatsNewItem
				{
					Id = new Guid("F74C2FD0-F9D3-4BCE-A110-D525275D6293"),
					Date = new DateTime(2021, 2, 1),
					Title = "Умеем создать акт сверки с контрагентом",
					BannerImage = "banner_reconciliation.png",
					IsAvailableForManager = true,
					Topic = WhatsNewTopic.Contractors,
					Content = new WhatsNewPictureCollection
					{
						new WhatsNewPicture("", "reconciliation_01.png"),
						new WhatsNewPicture("Перейдите в раздел «Ещё» → «Контрагенты»", "reconciliation_02.png"),
						new WhatsNewPicture(@"Выберите карточку контрагента", "reconciliation_03.png"),
						new WhatsNewPicture(@"Снизу будет раздел «Акт сверки» → «Создать новый»", "reconciliation_04.png"),
						new WhatsNewPicture(@"Изучите информацию в сверке и нажмите «Сохранить акт сверки»", "reconciliation_05.png"),
						new WhatsNewPicture(@"Акт сверки можно отправить почтой, дать на него ссылку или скачать в формате PDF и DOC", "reconciliation_06.png"),
					}
				},
				new WhatsNewItem
				{
					Id = new Guid("0CA471D6-B614-478A-9C72-9D44906EC90B"),
					Date = new DateTime(2020, 8, 1),
					Title = "Поможем с проверкой контрагента в Фокусе",
					BannerImage = "banner_focus.png",
					IsAvailableForManager = true,
					Topic = WhatsNewTopic.Contractors,
					Content = new WhatsNewHtmlContent("focus.html")
				},
				new WhatsNewItem
				{
					Id = new Guid("97350C6F-3593-4A2C-B35D-9A624BD89DE1"),
					Date = new DateTime(2021, 4, 1),
					Title = "Можем рассчитать страховые взносы и создать платёжку",
					BannerImage = "banner_math.png",
					Topic = WhatsNewTopic.Reports,
					Content = new WhatsNewHtmlContent("self_insurance.html")
				},
				new WhatsNewItem
				{
					Id = new Guid("D594773B-8558-4717-8C56-27453F110CA8"),
					Date = new DateTime(2020, 7, 1),
					Title = "Можем создать документ на основе другого",
					IsAvailableForManager = true,
					Topic = WhatsNewTopic.Documents,
					Content = new WhatsNewHtmlContent("documents_clone.html")
				},
				new WhatsNewItem
				{
					Id = new Guid("0C5F6A57-B1C9-4320-93A2-332F538AA441"),
					Date = new DateTime(2020, 9, 1),
					Title = "Умеем связывать платёжки с документами",
					BannerImage = "banner_payment2doc.png",
					Topic = WhatsNewTopic.Money,
					Content = new WhatsNewHtmlContent("payment2doc.html")
				},
				new WhatsNewItem
				{
					Id = new Guid("E150AECC-E90D-4990-9BAC-4C9D3E52C5D2"),
					Date = new DateTime(2020, 12, 1),
					Title = "Умеем отправлять СЗВ-М",
					Topic = WhatsNewTopic.Reports,
					Content = new WhatsNewHtmlContent("szvm.html")
				},
				new WhatsNewItem
				{
					Id = new Guid("69772FFD-E3C4-49A5-BD0C-D51DCA8A2BCA"),
					Date = new DateTime(2020, 10, 1),
					Title = "Ответим на ваши вопросы",
					IsAvailableForManager = true,
					Topic = WhatsNewTopic.Chat,
					Content = new WhatsNewHtmlContent("help.html")
				},
				new WhatsNewItem
				{
					Id = new Guid("A975C67C-D948-4351-BE3A-F640CB9D0638"),
					Date = new DateTime(2021, 6, 20),
					Title = "Умеем получать письма налоговой",
					Topic = WhatsNewTopic.Letters,
					Content = new WhatsNewHtmlContent("letters.html")
				},
				new WhatsNewItem
				{
					Id = new Guid("9C4D5561-9CD0-42FB-83E4-9FF018C1CCE8"),
					Date = new DateTime(2020, 11, 1),
					Title = "Можно отправить свои реквизиты партнерам",
					BannerImage = "banner_smiles.png",
					IsAvailableForManager = true,
					Topic = WhatsNewTopic.Requisites,
					Content = new WhatsNewHtmlContent("share_requisites.html")
				},
				new WhatsNewItem
				{
					Id = new Guid("22C276B4-EE8F-4E3E-86C3-ABA464634628"),
					Date = new DateTime(2021, 6, 28),
					Title = "Помогаем создать платёжки из входящих счетов",
					BannerImage = "banner_bill2payment.png",
					Topic = WhatsNewTopic.Documents,
					Content = new WhatsNewHtmlContent("bill2payment.html")
				},
			};

			/// <summary>
			/// Returns a lazy filter over the shared array. The predicate runs on each enumeration,
			/// and every caller gets the same item instances.
			/// </summary>
			public static IEnumerable<WhatsNewItem> GetContent(Func<WhatsNewItem, bool> predicate)
			{
				return content.Where(predicate);
			}
		}

	}
}
