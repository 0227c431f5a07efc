// Stand-in for the producer portal's data (see Program.cs): the seed's records plus what the app sent,
// in memory for the server's life. Answers are computed from these lists. Lock Sync to read or change them.
using System.Text.Json;
using System.Text.Json.Serialization;
using MemberAccess.Core.Models;
using MemberAccess.Core.Models.Class;
using MemberAccess.Core.Models.Common;
using MemberAccess.Core.Models.Device;
using MemberAccess.Core.Models.Documents;
using MemberAccess.Core.Models.Equity;
using MemberAccess.Core.Models.Invoicing;
using MemberAccess.Core.Models.ModuleTracking;
using MemberAccess.Core.Models.PushNotification;
using MemberAccess.Core.Models.Settings;
using MemberAccess.Core.Models.Settings.Alerts;
using MemberAccess.Core.Models.Skt;

namespace Stubs.Server
{
    public class Member { public string Sub, Name, DefaultProducerId; }
    public class AccountRecord : Account { public string ProducerId; }
    /// <summary>A ticket of an account (CropYear, GinCode, AccountNo, LotNo); Day is its ginning day relative to today.</summary>
    public class TicketRecord : ScaleTicket { public int AccountNo, LotNo, Day, GrossWeight, TareWeight; }
    /// <summary>The class of one bale ginned on ticket Ticket (its ScaleTicketNo).</summary>
    public class BaleRecord { public int Ticket; public decimal Color1, Color2, LeafGrade, Staple, LengthIn100, Mic, MicGroup, Strength, Uniformity, PercentClean, Loan; }
    /// <summary>An account (and block) that takes call-ins, with its module counts.</summary>
    public class CallInRecord : CallInAccount
    {
        public string ProducerId;
        public int SktNo, WeighedModuleCount, TotalModuleWeight, GinnedModuleCount;
        public int? ModulesInFront;
        public bool ShowModulesInFront;
    }
    public class StatementRecord : StatementSummary { public string ProducerId; public int Day; }
    public class PaymentRecord : PaymentInfo { public string ProducerId; public int Day, PaidDay; }
    public class SignatureRecord : SignatureRequest { public string ProducerId; public int Day; }
    public class PostedCallIn { public string ProducerId; public CallIn CallIn; public int WholeModules; public DateTimeOffset Received; }

    public class ServerState
    {
        public readonly object Sync = new object();
        public int CurrentCropYear = DateTime.Today.Year;

        // From the seed (crop years and dates there are relative: 0 = the current crop year / today).
        public Member Member;
        public List<Producer> Producers;
        public List<int> CropYears;
        public List<AccountRecord> Accounts;
        public List<TicketRecord> Tickets;
        public List<BaleRecord> Bales;
        public List<CallInRecord> CallInAccounts;
        public List<GinCallInOptions> GinCallInOptions;
        public List<StatementRecord> Statements;
        public List<PaymentRecord> Payments;
        public List<SignatureRecord> SignatureRequests;
        public Dictionary<string, List<EquityTypeBalance>> Equity;
        public AlertsProfile AlertsProfile;
        public EmailSettings EmailSettings;
        public FuturesAlertProfile FuturesAlertProfile;
        public List<TextNumber> TextNumbers;

        // What the app sent.
        public List<PostedCallIn> PostedCallIns = new();
        public Dictionary<Guid, DeviceInfo> Devices = new();
        public HashSet<Guid> DeletedDevices = new();
        public List<PushRegistration> PushRegistrations = new();

        // Sign-in: codes (code -> nonce), access and refresh tokens (token -> member sub).
        public Dictionary<string, string> Codes = new(), AccessTokens = new(), RefreshTokens = new();

        public static readonly JsonSerializerOptions SeedOptions = new(JsonSerializerDefaults.Web)
        {
            IncludeFields = true,
            Converters = { new JsonStringEnumConverter() }
        };

        /// <summary>Reads the seed (the file at seedPath, or the copy built into this assembly) and dates it from today.</summary>
        public static ServerState Load(string seedPath = null)
        {
            string json;
            if (seedPath != null) json = File.ReadAllText(seedPath);
            else
            {
                using var s = typeof(ServerState).Assembly.GetManifestResourceStream("seed.json");
                json = new StreamReader(s).ReadToEnd();
            }
            var st = JsonSerializer.Deserialize<ServerState>(json, SeedOptions);
            int cy = st.CurrentCropYear;
            var today = DateTime.Today;
            st.CropYears = st.CropYears.Select(y => cy + y).ToList();
            foreach (var a in st.Accounts) a.CropYear += cy;
            foreach (var t in st.Tickets) { t.CropYear += cy; t.GinningDate = today.AddDays(t.Day); t.NetWeight = t.GrossWeight - t.TareWeight; }
            foreach (var s in st.Statements) { s.CropYear += cy; s.StatementDate = today.AddDays(s.Day); }
            foreach (var p in st.Payments) { p.CheckDate = today.AddDays(p.Day); p.PaidDate = today.AddDays(p.PaidDay); }
            foreach (var r in st.SignatureRequests) { r.StatusTimestamp = DateTimeOffset.Now.Date.AddDays(r.Day).AddHours(10); r.StatusDescription = Describe(r.Status); }
            foreach (var c in st.CallInAccounts) c.AccountId = $"{c.GinCode}-{c.AccountNo}-{c.LotNo}" + (c.BlockNo == null ? "" : $"-{c.BlockNo}");
            return st;
        }

        public static string Describe(SignatureRequestStatus s) => System.Text.RegularExpressions.Regex.Replace(s.ToString(), "(\\B[A-Z])", " $1");

        public bool IsProducer(string producerId) => Producers.Any(p => p.ProducerId == producerId);

        IEnumerable<TicketRecord> TicketsOf(Account a) =>
            Tickets.Where(t => t.CropYear == a.CropYear && t.GinCode == a.GinCode && t.AccountNo == a.AccountNo && t.LotNo == a.LotNo);

        IEnumerable<BaleRecord> BalesOf(IEnumerable<TicketRecord> tickets)
        {
            var nos = tickets.Select(t => t.ScaleTicketNo).ToHashSet();
            return Bales.Where(b => nos.Contains(b.Ticket));
        }

        /// <summary>Today and Yesterday pick the tickets ginned that day; YearToDate every ticket of the account (one crop year) up to today.</summary>
        public List<TicketRecord> SelectTickets(Account a, SummaryType type) =>
            TicketsOf(a).Where(t => type == SummaryType.Today ? t.Day == 0 : type == SummaryType.Yesterday ? t.Day == -1 : t.Day <= 0)
                        .OrderByDescending(t => t.Day).ThenBy(t => t.ScaleTicketNo).ToList();

        /// <summary>The account with its bale count, lint weight and class averages computed from its tickets and bales.</summary>
        public Account ComputedAccount(AccountRecord a)
        {
            var tickets = TicketsOf(a).ToList();
            var bales = BalesOf(tickets).ToList();
            a.BaleCount = tickets.Sum(t => t.RegularBaleCount + t.RemnantBaleCount + t.BuildUpBaleCount);
            a.LintWeight = tickets.Sum(t => t.LintWeight);
            a.HasNewClass = BalesOf(tickets.Where(t => t.Day >= -1)).Any();
            a.AverageColor1 = Avg(bales, b => b.Color1);
            a.AverageColor2 = Avg(bales, b => b.Color2);
            a.AverageStaple = Avg(bales, b => b.Staple);
            a.AverageMicGroup = Avg(bales, b => b.MicGroup);
            a.AverageStrength = Avg(bales, b => b.Strength);
            a.AverageUniformity = Avg(bales, b => b.Uniformity);
            a.AverageLeaf = Avg(bales, b => b.LeafGrade);
            a.AverageLengthIn100 = Avg(bales, b => b.LengthIn100);
            a.AverageLoan = Avg(bales, b => b.Loan);
            return a;
        }

        /// <summary>Sums over the selected tickets; TotalTagCount counts the loads (module tags) weighed.</summary>
        public ScaleTicketSummary TicketSummary(Account a, SummaryType type)
        {
            var ts = SelectTickets(a, type);
            return new ScaleTicketSummary
            {
                ScaleTicketType = a.SktTypeFlag,
                TotalTagCount = ts.Sum(t => t.LoadCount),
                GrossWeight = ts.Sum(t => t.GrossWeight),
                TareWeight = ts.Sum(t => t.TareWeight),
                LintWeight = ts.Sum(t => t.LintWeight),
                SeedWeight = ts.Sum(t => t.SeedWeight)
            };
        }

        /// <summary>Averages over the bales of the selected tickets.</summary>
        public ClassSummary ClassSummary(Account a, SummaryType type)
        {
            var bs = BalesOf(SelectTickets(a, type)).ToList();
            return new ClassSummary
            {
                BaleCount = bs.Count,
                Color1 = Avg(bs, b => b.Color1), Color2 = Avg(bs, b => b.Color2), LeafGrade = Avg(bs, b => b.LeafGrade),
                Staple = Avg(bs, b => b.Staple), LengthIn100 = Avg(bs, b => b.LengthIn100), Mic = Avg(bs, b => b.Mic),
                MicGroup = Avg(bs, b => b.MicGroup), Strength = Avg(bs, b => b.Strength), Uniformity = Avg(bs, b => b.Uniformity),
                PercentClean = Avg(bs, b => b.PercentClean), Loan = Avg(bs, b => b.Loan)
            };
        }

        static decimal Avg(List<BaleRecord> bs, Func<BaleRecord, decimal> f) => bs.Count == 0 ? 0 : Math.Round(bs.Average(f), 2);

        public List<ModuleInfoSummary> ModuleInfo(string producerId) =>
            CallInAccounts.Where(c => c.ProducerId == producerId).Select(c => new ModuleInfoSummary
            {
                GinCode = c.GinCode, GinName = c.GinName, AccountNo = c.AccountNo, LotNo = c.LotNo, BlockNo = c.BlockNo,
                AccountName = c.AccountName, BlockDescription = c.BlockDescription, SktNo = c.SktNo, StateNo = c.StateNo,
                CountyNo = c.CountyNo, FarmNo = c.FarmNo, StateName = c.StateName, CountyName = c.CountyName,
                ModuleCount = c.ModuleCount, WeighedModuleCount = c.WeighedModuleCount, TotalModuleWeight = c.TotalModuleWeight,
                GinnedModuleCount = c.GinnedModuleCount, ModulesInFront = c.ModulesInFront, ShowModulesInFront = c.ShowModulesInFront
            }).ToList();

        /// <summary>
        /// Adds the call-in's modules to its account's count; a module type counted in pieces adds whole modules
        /// (pieces rounded up). Returns null, or why the call-in was refused.
        /// </summary>
        public string AddCallIn(string producerId, CallIn callIn)
        {
            var acct = CallInAccounts.FirstOrDefault(c => c.ProducerId == producerId && c.GinCode == callIn.GinCode
                && c.AccountNo == callIn.AccountNo && c.LotNo == callIn.LotNo && c.BlockNo == callIn.BlockNo);
            if (acct == null) return "No such call-in account";
            if (!acct.IsEligible) return acct.EligibilityStatusDescription;
            if (callIn.ModuleCount <= 0) return "Module count must be positive";
            var type = GinCallInOptions.FirstOrDefault(g => g.GinCode == callIn.GinCode)?.ModuleTypes?.FirstOrDefault(m => m.TypeCode == callIn.ModuleTypeCode);
            int modules = type != null && type.RecordNumberOfPieces && type.PiecesForWholeModule > 0
                ? (callIn.ModuleCount + type.PiecesForWholeModule - 1) / type.PiecesForWholeModule
                : callIn.ModuleCount;
            acct.ModuleCount += modules;
            PostedCallIns.Add(new PostedCallIn { ProducerId = producerId, CallIn = callIn, WholeModules = modules, Received = DateTimeOffset.Now });
            return null;
        }

        /// <summary>Keeps the member's choices; the offered times and months stay the server's.</summary>
        public void UpdateFutures(FuturesAlertProfile sent)
        {
            FuturesAlertProfile.CombineCommoditiesIntoOneMessage = sent.CombineCommoditiesIntoOneMessage;
            foreach (var c in sent.Commodities)
            {
                var mine = FuturesAlertProfile.Commodities.FirstOrDefault(m => m.TickerSymbol == c.TickerSymbol);
                if (mine == null) continue;
                mine.ScheduledTimes = c.ScheduledTimes.ToList();
                mine.ReceiveMonths = c.ReceiveMonths.ToList();
            }
        }

        public static string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray());
    }
}
