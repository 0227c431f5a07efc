/*
 * Declares an asynchronous payment lookup for a producer; the date range and check type filters
 * are optional and default to null.
 */
#region

using MemberAccess.Core.Models.Invoicing;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

#endregion

namespace ProducerAccessApp.Core.Services.Invoicing
{
    public interface IPaymentsService
    {
        Task<List<PaymentInfo>> GetPaymentsAsync(string producerId, DateTime? startDate = null, DateTime? endDate = null, int? checkType = null);
    }
}
