/*
 * Checks a password in two variants, each returning a MiddlewareResult.
 */
namespace QUANOLIO_RICH.classes.Middleware.Encryption;

public interface IEncryptionMiddleware
{
    MiddlewareResult Validate(string password);
    MiddlewareResult ValidateWithoutReencrypt(string password);
}
