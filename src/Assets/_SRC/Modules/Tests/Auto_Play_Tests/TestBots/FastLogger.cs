/*
 * Appends one line per stat value to a file that is overwritten on open and flushed after every
 * line. Each line holds the UTC time in ISO 8601, then account, token, place, key=value and common
 * data.
 */
using System;
using System.IO;

namespace SolreTec.TestBots
{
    public class FastLogger : IDisposable
    {
        private readonly StreamWriter _writer;

        public FastLogger(string path)
        {
            _writer = new StreamWriter(path, false) { AutoFlush = true };
        }

        public void Info(int accountId, string token, int place, string key, long value, string commonData)
        {
            _writer.WriteLine($"{DateTime.UtcNow:O} account={accountId} token={token} place={place} {key}={value} {commonData}");
        }

        public void Dispose()
        {
            _writer.Dispose();
        }
    }
}
