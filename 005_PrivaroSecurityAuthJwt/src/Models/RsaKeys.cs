/*
 * Holds the base64 PKCS#1 RSA private and public keys that GenerateKeys fills.
 */
namespace Privaro.Security.Auth.Jwt.Models;
public class RsaKeys
{
    public string Private { get; set; }
    public string Public { get; set; }
}
