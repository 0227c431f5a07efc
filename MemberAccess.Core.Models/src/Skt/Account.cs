/*
 * Describes one account and lot with its location, counts, flags and average quality figures. It
 * packs the crop year, gin code, account number and lot number into a single long id. AccountId is
 * recomputed on each read from the four int properties, and SplitAccountId undoes it with division
 * and remainder. The constructor gives every property a starting value, so a new instance has no
 * null strings.
 */
namespace MemberAccess.Core.Models.Skt
{
    public class Account
    {
        // Factors to convert string account components into a 64-bit integers
        private const long CropYearMult = 100000000000;         // 12 digits  , when CropYear is shifted by 100B
        private const long GinCodeMult = 1000000;               // 6 digits   , when GinCode is shifted by 1M
        private const long AccountNoMult = 100;                 // 2 digits   , when AccountNo is shifted by 100
        private const long LotNoMult = 1;                       // 1 digit from LotNo remains not shifted. It needs no shifting.

        /// <summary>
        /// Each int part is promoted to long by the long factor before multiplying, so the sum is
        /// computed in 64 bits.
        /// </summary>
        public long AccountId { get => CropYear * CropYearMult + GinCode * GinCodeMult + AccountNo * AccountNoMult + LotNo; }

        public static void SplitAccountId(long accountId, out int cropYear, out int ginCode, out int accountNo, out int lotNo)
        {
            // Example: CropYear 5, GinCode 123, AccountNo 45 and LotNo 6 give 500,123,004,506.
            // Then 500,123,004,506 / 10^11 = 5, the remainder 123,004,506 / 10^6 = 123, 4,506 /
            // 100 = 45, and 4,506 % 100 = 6.
            cropYear = (int)(accountId / CropYearMult);
            ginCode = (int)((accountId % CropYearMult) / GinCodeMult);
            accountNo = (int)((accountId % GinCodeMult) / AccountNoMult);
            lotNo = (int)((accountId % AccountNoMult) / LotNoMult);
        }
        public int CropYear { get; set; }
        public int GinCode { get; set; }
        public int AccountNo { get; set; }
        public int LotNo { get; set; }
        public int LotType { get; set; }
        public string LotTypeDesc { get; set; }
        public string AccountName { get; set; }
        public int StateNo { get; set; }
        public string StateName { get; set; }
        public int CountyNo { get; set; }
        public string CountyName { get; set; }
        public string FarmNo { get; set; }
        public bool HasBlocks { get; set; }
        public bool GinDirect { get; set; }
        public string SktTypeFlag { get; set; }
        public bool IsMarketingOnlyAccount { get; set; }
        public string FieldNo { get; set; }
        public string SeedVariety { get; set; }
        public int BaleCount { get; set; }
        public int LintWeight { get; set; }
        public bool HasNewClass { get; set; }
        public bool HasDocuments { get; set; }      // Do account documents exist?  If they exist, show a link.  If they don't, don't show the link at all.
        public bool IsActive { get; set; }

        public decimal AverageColor1 { get; set; }
        public decimal AverageColor2 { get; set; }
        public decimal AverageStaple { get; set; }
        public decimal AverageMicGroup { get; set; }
        public decimal AverageStrength { get; set; }
        public decimal AverageUniformity { get; set; }
        public decimal AverageLeaf { get; set; }
        public decimal AverageLengthIn100 { get; set; }
        public decimal AverageLoan { get; set; }

        public Account()
        {
            // Every property is set explicitly, even where it matches the type default, so the
            // strings start empty rather than null.
            CropYear = 0;
            GinCode = 0;
            AccountNo = 0;
            LotNo = 0;
            LotType = 0;
            LotTypeDesc = "";
            AccountName = "";
            StateNo = 0;
            StateName = "";
            CountyNo = 0;
            CountyName = "";
            // FarmNo starts as five zeros rather than empty, unlike the other strings.
            FarmNo = "00000";
            HasBlocks = false;
            GinDirect = false;
            SktTypeFlag = "";
            IsMarketingOnlyAccount = false;
            FieldNo = "";
            SeedVariety = "";
            BaleCount = 0;
            LintWeight = 0;
            HasNewClass = false;
            HasDocuments = false;
            IsActive = false;
            AverageColor1 = 0.0m;
            AverageColor2 = 0.0m;
            AverageStaple = 0.0m;
            AverageMicGroup = 0.0m;
            AverageStrength = 0.0m;
            AverageUniformity = 0.0m;
            AverageLeaf = 0.0m;
            AverageLengthIn100 = 0.0m;
            AverageLoan = 0.0m;
        }
    }

}
