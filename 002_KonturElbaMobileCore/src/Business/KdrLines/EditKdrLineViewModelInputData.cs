/*
 * Carries the input for a line editor in one of two shapes: an existing line picked by Id,
 * optionally opened as a copy, or a new line described by its credit flag, contractor, field lock
 * and starting sum.
 */
using System;

namespace Kontur.Elba.Mobile.Core.Business.KdrLines
{
	public class EditKdrLineViewModelInputData
	{
		public KdrLineListFilterData FilterData { get; }
		public Guid? Id { get; }
		public Guid? ContractorId { get; }
		public bool IsCredit { get; }
		public bool IsCopy { get; }
		public bool IsLockField { get; }
		public decimal Sum { get; }

		/// <summary>
		/// IsCredit, ContractorId, IsLockField and Sum keep their defaults here (false, null,
		/// false, 0).
		/// </summary>
		public EditKdrLineViewModelInputData(Guid id, bool isCopy = false, KdrLineListFilterData filterData = null)
		{
			Id = id;
			IsCopy = isCopy;
			FilterData = filterData;
		}

		/// <summary>
		/// This constructor leaves Id null and IsCopy false.
		/// </summary>
		public EditKdrLineViewModelInputData(bool isCredit, KdrLineListFilterData filterData, 
			Guid? contractorId = null, bool isLockField = false, decimal withSum = 0)
		{
			FilterData = filterData;
			IsCredit = isCredit;
			ContractorId = contractorId;
			IsLockField = isLockField;
			Sum = withSum;
		}

		/// <summary>
		/// A new line offered the money a document still lacks of its linked payments
		/// (relatedMoney) as its sum.
		/// </summary>
		public EditKdrLineViewModelInputData(bool isCredit, KdrLineListFilterData filterData, decimal relatedMoney)
			: this(isCredit, filterData, null, false, relatedMoney)
		{
		}
	}
}
