/*
 * Tests that build view models directly on small in-memory services, run their commands and check
 * three things: the validation messages, the normalized values, and what reaches the service. Each
 * command is awaited through IMvxAsyncCommand.ExecuteAsync so that validation and saving have
 * finished before the asserts. The asserts then read the view model's Errors by property name,
 * where an entry is null once its rule passes. The last test checks how
 * ValidationResult.AsDictionary merges several errors for one target.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MemberAccess.Core.Models;
using MemberAccess.Core.Models.ModuleTracking;
using MemberAccess.Core.Models.Settings.Alerts;
using MvvmCross.Platform.IoC;
using MvvmCross.Plugins.Json;
using MvvmCross.Plugins.Messenger;
using MvvmValidation;
using ProducerAccessApp.Core.Extensions;
using ProducerAccessApp.Core.Models;
using ProducerAccessApp.Core.Services;
using ProducerAccessApp.Core.Services.ModuleTracking;
using ProducerAccessApp.Core.Services.Settings;
using ProducerAccessApp.Core.ViewModels.ModuleTracking;
using ProducerAccessApp.Core.ViewModels.ModuleTracking.Parameters;
using ProducerAccessApp.Core.ViewModels.Settings;
using Xunit;

namespace ProducerAccessApp.Tests.Core
{
    public class ValidationRuleTests
    {
        public ValidationRuleTests()
        {
            // xUnit builds a new instance of this class for each test, so the container is
            // initialized again before every view model is created.
            MvxSimpleIoCContainer.Initialize();
        }

        /// <summary>
        /// Keeps each number passed to AddAsync in Added and returns that same list from
        /// GetTextNumbersAsync, so a test sees exactly what was saved. DeleteAsync does nothing.
        /// </summary>
        private class TextNumbers : ITextNumberSettingsService
        {
            public List<TextNumber> Added { get; } = new List<TextNumber>();
            public Task<List<TextNumber>> GetTextNumbersAsync() => Task.FromResult(Added);
            public Task AddAsync(TextNumber number) { Added.Add(number); return Task.CompletedTask; }
            public Task DeleteAsync(TextNumber number) => Task.CompletedTask;
        }

        [Fact]
        public async Task AddTextNumber_ChecksTheNumber_AndSendsTenDigits()
        {
            var service = new TextNumbers();
            var vm = new AddTextNumberViewModel(service, new MvxMessengerHub());

            await ((MvvmCross.Core.ViewModels.IMvxAsyncCommand)vm.AddNumberCommand).ExecuteAsync();
            // With no number typed, the required rule fires first.
            Assert.Equal("Phone Number is required", vm.Errors["MobileNumber"]);

            // Seven digits fail the US phone rule, and Added stays empty, so a failed check stops
            // the save.
            vm.MobileNumber = "555-1234";
            await ((MvvmCross.Core.ViewModels.IMvxAsyncCommand)vm.AddNumberCommand).ExecuteAsync();
            Assert.Equal("Please enter a valid US phone number", vm.Errors["MobileNumber"]);
            Assert.Empty(service.Added);

            // A leading 1 and the punctuation are dropped: "1 (806) 555-0142" is saved as the ten
            // digits 8065550142, the error entry becomes null and the status is Success.
            vm.MobileNumber = "1 (806) 555-0142";
            await ((MvvmCross.Core.ViewModels.IMvxAsyncCommand)vm.AddNumberCommand).ExecuteAsync();
            Assert.Null(vm.Errors["MobileNumber"]);
            Assert.Equal("8065550142", service.Added.Single().Number);
            Assert.Equal(CommandStatus.Success, vm.AddNumberCommandStatus);
        }

        /// <summary>
        /// Only GetCurrentProducerAsync yields a producer, with ProducerId "1".
        /// </summary>
        private class Producers : IProducersService
        {
            public Task<IEnumerable<Producer>> GetProducersAsync(bool preferOffline = false) => null;
            public Task<Producer> GetCurrentProducerAsync() => Task.FromResult(new Producer { ProducerId = "1" });
            public Task SetCurrentProducerAsync(Producer producer) => Task.CompletedTask;
        }

        /// <summary>
        /// Echoes the requested account id with gin 12 and the defaults RM and RP, and records
        /// every call-in passed to AddCallIn in Sent.
        /// </summary>
        private class CallIns : ICallInService
        {
            public List<CallIn> Sent { get; } = new List<CallIn>();
            public Task<IEnumerable<CallInAccount>> GetCallInAccountsAsync(string producerId) => null;
            public Task<CallInAccount> GetCallInAccountAsync(string producerId, string accountId) =>
                Task.FromResult(new CallInAccount { AccountId = accountId, GinCode = 12, DefaultModuleTypeCode = "RM", DefaultHarvestTypeCode = "RP" });
            /// <summary>
            /// HM is the only type that records pieces, at 2 pieces per whole module.
            /// </summary>
            public Task<GinCallInOptions> GetGinCallInOptions(int ginCode) => Task.FromResult(new GinCallInOptions
            {
                ModuleTypes = new[]
                {
                    new ModuleType { TypeCode = "RM", Description = "Round Module" },
                    new ModuleType { TypeCode = "HM", Description = "Half Module", RecordNumberOfPieces = true, PiecesForWholeModule = 2 }
                },
                HarvestTypes = new[] { new HarvestType { TypeCode = "RP", Description = "Round Picker" }, new HarvestType { TypeCode = "P", Description = "Picker" } },
                SeedVarieties = new SeedVariety[0],
                Harvesters = new Harvester[0]
            });
            public Task<UploadResult> AddCallIn(string producerId, CallIn callin) { Sent.Add(callin); return Task.FromResult(UploadResult.Completed); }
            public Task<bool> TryUploadCallIn(string producerId, CallIn callIn) => Task.FromResult(true);
        }

        [Fact]
        public async Task AddCallIn_RulesFollowTheModuleType()
        {
            var callIns = new CallIns();
            var vm = new AddCallInViewModel(callIns, new Producers(), new MvxMessengerHub(), new MvxJsonConverter());
            // The account parameter is given through Prepare before Initialize runs, in
            // MvvmCross's order.
            vm.Prepare(new AccountParameter { AccountId = "12-345-1" });
            await vm.Initialize();
            var add = (MvvmCross.Core.ViewModels.IMvxAsyncCommand)vm.AddCommand;

            // With the default module type RM, only the RP harvest type is offered.
            Assert.Equal(new[] { "RP" }, vm.HarvestTypes.Select(h => h.TypeCode));
            await add.ExecuteAsync();
            Assert.Equal("Modules to Add is required", vm.Errors["AddModuleCount"]);

            // 251 is one over the upper limit of 250.
            vm.AddModuleCount = 251;
            await add.ExecuteAsync();
            Assert.Equal("Modules to Add must be no more than 250", vm.Errors["AddModuleCount"]);

            // Switching to HM swaps the harvest list to P and turns on piece counting.
            vm.ModuleType = vm.ModuleTypes.Single(m => m.TypeCode == "HM");
            Assert.Equal(new[] { "P" }, vm.HarvestTypes.Select(h => h.TypeCode));
            Assert.True(vm.RecordModulePiecesCount);
            // The count rule now names pieces. The harvest type is still RP, which is no longer in
            // the list, so it is rejected.
            vm.AddModuleCount = null;
            await add.ExecuteAsync();
            Assert.Equal("Module Pieces to Add is required", vm.Errors["AddModuleCount"]);
            Assert.Equal("Invalid Harvest Type", vm.Errors["HarvestType"]);

            vm.HarvestType = vm.HarvestTypes.Single();
            // 7 pieces at 2 per whole module is 3.5, shown as 4 whole modules.
            vm.AddModuleCount = 7;
            Assert.Equal(4, vm.WholeModulesCount);
            await add.ExecuteAsync();
            // The call-in carries the 7 pieces as typed, not the 4 whole modules.
            Assert.Equal(7, callIns.Sent.Single().ModuleCount);
            Assert.Equal("Call In Added", vm.UploadMessage);
        }

        [Fact]
        public void ValidationResult_JoinsAnEntrysErrorsByLine()
        {
            // The two errors on Name are joined with Environment.NewLine in their given order, and
            // Other keeps its single error as it is.
            var result = new ValidationResult(new[]
            {
                new ValidationError("A", "Name"), new ValidationError("B", "Name"), new ValidationError("C", "Other")
            });
            var dictionary = result.AsDictionary();
            Assert.Equal("A" + System.Environment.NewLine + "B", dictionary["Name"]);
            Assert.Equal("C", dictionary["Other"]);
        }
    }
}
