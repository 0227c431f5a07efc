/*
 * Refit interface for a producer's payments within a date range and of a check type. The nullable
 * dates and check type fill the matching query placeholders, and Client exposes the underlying
 * HttpClient.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MemberAccess.Core.Models.Invoicing;
using Refit;
using System.Net.Http;

namespace ProducerAccessApp.Core.RestApi.Invoicing
{
    [RefitInternalGenerated.Preserve]
    public interface IPaymentsApi
    {
        HttpClient Client { get; }

        [Get("/device/v1/invoicing/GetPayments?producerId={producerId}&startDate={startDate}&endDate={endDate}&checkType={checkType}")]
        Task<List<PaymentInfo>> GetPayments(string producerId, DateTime? startDate, DateTime? endDate, int? checkType);
    }
}
