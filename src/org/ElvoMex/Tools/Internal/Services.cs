/*
 * Bundles the token and QR scanner services into one object, fixed at construction, that
 * GlobalModelFields.Services stores.
 */
namespace org.ElvoMex.Tools.Internal
{
    public class Services
    {
        public TokenService TokenService { get; }
        public QrScannerService QrScannerService { get; }

        public Services(TokenService tokenService, QrScannerService qrScannerService)
        {
            TokenService = tokenService;
            QrScannerService = qrScannerService;
        }
    }
}
