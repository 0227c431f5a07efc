/*
 * Packs an account's crop year, gin code, account number and lot number into one long, and unpacks
 * it again. AccountId is recomputed on every read by multiplying each int part by its place factor
 * and adding the results. SplitAccountId reverses this with division and remainder. The round trip
 * holds only while LotNo stays below 100, AccountNo below 10,000 and GinCode below 100,000.
 */
namespace MemberAccess.Core.Models.Common
{
    public class BaseAccount
    {
        //----------------------------------------------------------------------------------------
        // Factors to convert string account components into a 64-bit integers
        private const long CropYearMult = 100000000000; // 12 digits in a CropYear AccountID
        private const long GinCodeMult = 1000000;       // 6 digits in a GinCode AccountID
        private const long AccountNoMult = 100;         // 2 digits in a AccountNo AccountID
        private const long LotNoMult = 1;               // 1 digit in a LotNo AccountID

        //----------------------------------------------------------------------------------------
        public long AccountId { get => CropYear * CropYearMult + GinCode * GinCodeMult + AccountNo * AccountNoMult + LotNo; }

        //----------------------------------------------------------------------------------------
        public static void SplitAccountId(long accountId, out int cropYear, out int ginCode, out int accountNo, out int lotNo)
        {
            // Example: 500,123,004,506 gives cropYear 5, ginCode 123 (123,004,506 / 1,000,000),
            // accountNo 45 (4,506 / 100) and lotNo 6.
            cropYear = (int)(accountId / CropYearMult);
            ginCode = (int)((accountId % CropYearMult) / GinCodeMult);
            accountNo = (int)((accountId % GinCodeMult) / AccountNoMult);
            lotNo = (int)((accountId % AccountNoMult) / LotNoMult);
        }

        //----------------------------------------------------------------------------------------
        public int CropYear { get; set; }
        public int GinCode { get; set; }
        public string GinName { get; set; }
        public int AccountNo { get; set; }
        public int LotNo { get; set; }
        public string AccountName { get; set; }
    }
}
