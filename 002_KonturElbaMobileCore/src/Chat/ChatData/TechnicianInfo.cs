/*
 * Technician details for a chat. FullName defaults to a generic title when none is set.
 */
using System;
using Newtonsoft.Json;

namespace Kontur.Elba.Mobile.Core.Chat.ChatData
{
	public class TechnicianInfo
	{
		public Guid? Id { get; set; }

		public string FullName { get; set; } = "Консультант";

		public string PhotoLink { get; set; }

		public bool Connected { get; set; }

		/// <summary>
		/// Empty is one shared static instance, so changing its properties affects every place that
		/// uses it.
		/// </summary>
		[JsonIgnore]
		public static TechnicianInfo Empty = new TechnicianInfo();

		public override string ToString()
		{
			return $"Id: {Id} FullName: {FullName} Connected: {Connected} Id: {Id} Photo: {PhotoLink}";
		}
	}
}
