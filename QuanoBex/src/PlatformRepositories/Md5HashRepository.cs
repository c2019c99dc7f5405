/*
 * Computes the MD5 digest of the text's UTF-8 bytes and returns it as lowercase hexadecimal
 * characters.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Zenvaria.Interfaces.PlatformRepositories;

namespace QuanoBex.PlatformRepositories
{
    public class Md5HashRepository : IMd5HashRepository
    {
        public string GetMd5HexDigest(string text) => Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(text)));
    }
}
