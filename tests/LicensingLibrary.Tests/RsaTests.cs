/*
 * Tests CodeWriters.CustomRsa against a 1024-bit key from RSACryptoServiceProvider. The tests
 * cover parameter import and export, raw encryption and decryption of 128-byte blocks, and MD5
 * signatures made by the framework. They also cover argument errors and the non-public
 * ModularInverse helper, reached through reflection.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using HardwareInfo;
using Xunit;

public class RsaTests
{
    /// <summary>
    /// The key is generated once, when the class is first used, and every test shares it.
    /// </summary>
    private static readonly RSAParameters Key = CreateKey();

    private static RSAParameters CreateKey()
    {
        using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(1024))
        {
            return rsa.ExportParameters(true);
        }
    }

    private static CodeWriters.CustomRsa ImportKey(bool includePrivate)
    {
        CodeWriters.CustomRsa rsa = new CodeWriters.CustomRsa();
        RSAParameters key = Key;
        if (!includePrivate)
        {
            // The public form keeps only modulus and exponent, so that object holds no private
            // part.
            key = new RSAParameters { Modulus = Key.Modulus, Exponent = Key.Exponent };
        }
        rsa.ImportParameters(key);
        return rsa;
    }

    private static object Inverse(uint value, string modulus)
    {
        // The modulus goes in big-endian: BigInteger gives little-endian bytes, which are reversed
        // here.
        MethodInfo method = typeof(CodeWriters).GetNestedType("OperatorHelpers", BindingFlags.NonPublic).GetMethod("ModularInverse");
        CodeWriters.BigNumber big = new CodeWriters.BigNumber(System.Numerics.BigInteger.Parse(modulus).ToByteArray().Reverse().ToArray());
        // The uint becomes a BigNumber through its conversion; reflection wraps any thrown
        // exception in TargetInvocationException.
        return method.Invoke(null, new object[] { (CodeWriters.BigNumber)value, big });
    }

    /// <summary>
    /// Framework arrays can start with zero bytes that the custom export omits; this strips them
    /// but keeps at least one byte.
    /// </summary>
    private static byte[] WithoutLeadingZeros(byte[] bytes)
    {
        int start = 0;
        while (start < bytes.Length - 1 && bytes[start] == 0)
        {
            start++;
        }
        return bytes.Skip(start).ToArray();
    }

    [Fact]
    public void ModularInverseGivesTheInverse()
    {
        // 3 × 5 = 15 = 2 × 7 + 1, so 5 is the inverse of 3 modulo 7.
        Assert.Equal(new byte[] { 5 }, ((CodeWriters.BigNumber)Inverse(3, "7")).GetBytes());

        // 2^89 - 1 is prime, so every smaller value has an inverse; this one spans three words.
        string modulus = "618970019642690137449562111";
        CodeWriters.BigNumber inverse = (CodeWriters.BigNumber)Inverse(4000000000u, modulus);
        CodeWriters.BigNumber big = new CodeWriters.BigNumber(System.Numerics.BigInteger.Parse(modulus).ToByteArray().Reverse().ToArray());
        // The product reduced by the modulus must be exactly 1.
        Assert.True(inverse * (CodeWriters.BigNumber)4000000000u % big == 1u);
    }

    [Fact]
    public void ModularInverseThrowsWhenNotCoprime()
    {
        // gcd(4, 6) = 2, and 6 shares the factor 2 with 2^64, so neither has an inverse.
        TargetInvocationException e = Assert.Throws<TargetInvocationException>(() => Inverse(4, "6"));
        Assert.IsType<ArithmeticException>(e.InnerException);
        e = Assert.Throws<TargetInvocationException>(() => Inverse(6, "18446744073709551616"));
        Assert.IsType<ArithmeticException>(e.InnerException);
    }

    [Fact]
    public void ImportedKeyExportsTheSameParameters()
    {
        RSAParameters exported = ImportKey(true).ExportParameters(true);
        // Leading zeros are stripped before comparing.
        Assert.Equal(WithoutLeadingZeros(Key.Modulus), exported.Modulus);
        Assert.Equal(WithoutLeadingZeros(Key.Exponent), exported.Exponent);
        Assert.Equal(WithoutLeadingZeros(Key.P), exported.P);
        Assert.Equal(WithoutLeadingZeros(Key.Q), exported.Q);
        Assert.Equal(WithoutLeadingZeros(Key.DP), exported.DP);
        Assert.Equal(WithoutLeadingZeros(Key.DQ), exported.DQ);
        Assert.Equal(WithoutLeadingZeros(Key.InverseQ), exported.InverseQ);
        Assert.Equal(WithoutLeadingZeros(Key.D), exported.D);
        // A public-only import exports no private exponent.
        Assert.Null(ImportKey(false).ExportParameters(false).D);
    }

    [Fact]
    public void EncryptThenDecryptGivesTheBlockBack()
    {
        CodeWriters.CustomRsa rsa = ImportKey(true);
        byte[] block = new byte[128];
        new Random(1).NextBytes(block);
        // With the top two bytes zero, the block stays below the 1024-bit modulus, whose top bit
        // is set, so it is a valid input.
        block[0] = 0;
        block[1] = 0;
        byte[] encrypted = rsa.EncryptValue(block);
        Assert.Equal(128, encrypted.Length);
        Assert.NotEqual(block, encrypted);
        Assert.Equal(block, rsa.DecryptValue(encrypted));
    }

    [Fact]
    public void FrameworkSignatureVerifiesAndATamperedOneDoesNot()
    {
        byte[] data = System.Text.Encoding.UTF8.GetBytes("machine code ABCD-EF01");
        byte[] signature;
        using (RSACryptoServiceProvider signer = new RSACryptoServiceProvider())
        {
            signer.ImportParameters(Key);
            // The framework signs with MD5 in PKCS#1 form, and the custom class verifies with only
            // the public key.
            signature = signer.SignData(data, new MD5CryptoServiceProvider());
        }
        CodeWriters.CustomRsa rsa = ImportKey(false);
        Assert.True(rsa.VerifyDataSignature(data, signature));

        byte[] changedData = (byte[])data.Clone();
        // Flipping one data bit changes the digest, so the check fails.
        changedData[3] ^= 1;
        Assert.False(rsa.VerifyDataSignature(changedData, signature));
        byte[] changedSignature = (byte[])signature.Clone();
        changedSignature[127] ^= 1;
        Assert.False(rsa.VerifyDataSignature(data, changedSignature));
        // A signature one byte short is refused.
        Assert.False(rsa.VerifyDataSignature(data, signature.Skip(1).ToArray()));
    }

    [Fact]
    public void ArgumentErrors()
    {
        CodeWriters.CustomRsa rsa = ImportKey(false);
        // A block shorter than the 128-byte modulus is refused.
        Assert.Throws<ArgumentException>(() => rsa.EncryptValue(new byte[127]));
        // With only the public part imported, decrypting a 128-byte block throws.
        Assert.Throws<ArgumentException>(() => rsa.DecryptValue(new byte[128]));
        byte[] tooLarge = new byte[128];
        for (int i = 0; i < tooLarge.Length; i++)
        {
            tooLarge[i] = 0xFF;
        }
        // All 0xFF bytes are at or above any 1024-bit modulus, so encrypting and decrypting both
        // reject the block.
        Assert.Throws<ArgumentException>(() => rsa.EncryptValue(tooLarge));
        Assert.Throws<ArgumentException>(() => ImportKey(true).DecryptValue(tooLarge));

        // No element name of the stand-in string table matches, so reading a key leaves none.
        rsa.FromXmlString("<RSAKeyValue><Other /></RSAKeyValue>");
        // After that read the object holds no usable key, so encrypting throws.
        Assert.Throws<ArgumentException>(() => rsa.EncryptValue(new byte[128]));
    }
}
