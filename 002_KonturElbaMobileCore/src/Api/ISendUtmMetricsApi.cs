/*
 * Reports an install's first open with its source string and receives a response. Then reports
 * login or registration after install by metric and user id.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;

namespace Kontur.Elba.Mobile.Core.Api
{
	public interface ISendUtmMetricsApi
	{
		Task<MobileUtmSourceInfoResponse> SendAppFirstOpen(string utmSource);
		Task SendUserLoginedAfterInstall(Guid metricId, Guid userId);
		Task SendUserRegisteredAfterInstall(Guid metricId, Guid userId);
	}
}
