/*
 * Runs the library's main calls once, in the order a client would use them. It sets up logging,
 * turns a JSON message into fields, then reads, updates and removes a field and writes the rest
 * back as JSON. It then signs a request with an HMAC, checks that signature, and logs an info
 * entry and a caught error. ConfigureLogger comes first and Dispose last, so every log call falls
 * between them.
 */
namespace Torritix.Pla.P1.Common.Example
{
    using System;
    using System.IO;

    using Torritix.Pla.P1.Common.Dto;
    using Torritix.Pla.P1.Common.Security;

    /// <summary>
    /// What a caller of the library writes: usage is Example [json] [folder].
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Without arguments a fixed message is used. Any JSON given here must yield at least
            // one field with a non-blank value, because fields[0] is read below.
            var json = args.Length > 0 ? args[0] : "{ \"id\": \"42\", \"text\": \"Hello\", \"status\": \"new\" }";
            var folder = args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "Torritix.Pla.P1.Common.Example");

            var configuration = new MessageClientConfiguration
            {
                ApiKey = "example-api-key",
                SecretKey = "example-secret-key",
                WebSvcEndPoint = "https://localhost/api",
                ApplicationVersion = "1.0",
                FolderPath = folder,
                SDKLogConfig = new SDKLogConfiguration { LogLevel = SDKLogLevel.All },
            };
            // Must run before the first SDKLogger call. Level All lets both the info entry and the
            // error entry through.
            SDKLogger.ConfigureLogger(configuration);

            var fields = MessageTransformer.MessageToFields(json);
            Console.WriteLine("Fields: {0}", fields.Count);
            var name = fields[0].Name;
            Console.WriteLine("Read {0}: {1}", name, MessageTransformer.ValueFromFields(fields, name));
            // The name is matched ignoring case and the field is changed in place in the same
            // list.
            MessageTransformer.FieldsUpdate(fields, "status", "sent");
            Console.WriteLine("Updated status: {0}", MessageTransformer.ValueFromFields(fields, "status"));
            // RemoveField returns a new list and leaves the old one as it was, so the result has
            // to be assigned back.
            fields = MessageTransformer.RemoveField(fields, name);
            Console.WriteLine("Removed {0}, fields: {1}", name, fields.Count);
            Console.WriteLine("Message: {0}", MessageTransformer.FieldsToMessage(fields));

            var request = new SecurityRequest { Entropy = HmacHelper.MakeRandomString(), SerialNumber = "SN-0001" };
            // The signature is computed over the request's fields by name, so Entropy and
            // SerialNumber must be set before this call.
            var hmac = HmacHelper.GenerateHmac(configuration.SecretKey, request.ToNameValueCollection());
            Console.WriteLine("Entropy: {0}", request.Entropy);
            Console.WriteLine("HMAC: {0}", hmac);
            Console.WriteLine("HMAC matches: {0}", HmacHelper.MessageHmacMatch(request, hmac, configuration.SecretKey));

            SDKLogger.Info("Request signed for " + request.SerialNumber);
            try
            {
                // SDKLoggerTests expects a header name followed by a value like this one to show
                // the value masked in the written error entry.
                throw new InvalidOperationException("Request refused, " + PlaHttpHelper.HmacHeaderName + ": " + hmac);
            }
            catch (InvalidOperationException ex)
            {
                SDKLogger.Error("Sending failed", ex);
            }

            SDKLogger.Dispose();
            // Rebuilds the FolderPath/ApiKey/Log path that the logger writes under, so the caller
            // can find the files.
            Console.WriteLine("Log folder: {0}", Path.Combine(folder, configuration.ApiKey, "Log"));
        }
    }
}
