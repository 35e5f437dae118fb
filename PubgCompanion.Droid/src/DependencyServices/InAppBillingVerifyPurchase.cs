/*
 * Checks an in-app purchase's signed data and signature against a public key. The key is assembled
 * at run time from three stored parts, each passed through InAppBillingSecurity.TransformString
 * with its own index. The boolean result is wrapped in a completed task.
 */
using System.Threading.Tasks;
using PubgCompanion.Droid.DependencyServices;
using Xamarin.Forms;
using Plugin.InAppBilling;
using Plugin.InAppBilling.Abstractions;
using static Plugin.InAppBilling.InAppBillingImplementation;

[assembly: Dependency(typeof(InAppBillingVerifyPurchase))]
namespace PubgCompanion.Droid.DependencyServices
{
    public class InAppBillingVerifyPurchase : IInAppBillingVerifyPurchase
    {
        // Concatenated on run-time. Be care full to set correct values.
        private const string key1 = @"LHHCHk@OCfjpijhF8v1C@PDG@@NB@P9@LHHCBfJB@PD@lsibPYeUqMIMXJ.8.rmt6*Q5vp`V2jlF[GTOqNUER8m*1x.k`4RPx3`0yqot[OCB[rn1InfLERbiWbQNFKWJOMN";
        private const string key2 = @"2jdA[UeUE1{fc)Dz[A;JvAGopo4rwOFf-shcXxXt6`Kg6WPZX@X{Xl6lUgGXsaZSSsu1JZWiICHZtChrUHM4WTm;[-s;)UHFXrr7IpM:rQOkXN@xRfo;MKtT;;KoqOov2KQ";
        private const string key3 = @"DZTwMF5H7h5GA(1kG1Tv6zs35`;T{204rkQA(365UYZ1Tw:0T[OFTeOnmSl3OqZY[:ss@oJGE:OPFe@tFpot@N7@6dgQ;Qg[aG4Qe`;F1L(oL6L;Z71BOIhuml:tJGBRBA";

		public Task<bool> VerifyPurchase(string signedData, string signature, string productId = null, string transactionId = null)
        {

            var part1 = InAppBillingSecurity.TransformString(key1, 1);
            var part2 = InAppBillingSecurity.TransformString(key2, 2);
            var part3 = InAppBillingSecurity.TransformString(key3, 3);
            // The order part1, part2, part3 must match the order of the constants for the key to
            // be valid.
            var publicKey = part1 + part2 + part3;

            // productId and transactionId are accepted for the interface but play no part in the
            // check.
            var result = InAppBillingSecurity.VerifyPurchase(publicKey, signedData, signature);
            return Task.FromResult(result);
        }
    }
}
