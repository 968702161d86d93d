/*
 * Looks up a customer account number for a license and product number by posting a SOAP
 * GetLicenseInfo request to a registration service. GetCAN drives the flow: SendRequest builds and
 * sends the request and returns the body, or an empty string on any failure, and ParseResponse
 * pulls the status code and account number out of the nested reply. The host comes from an
 * environment setting with a built-in fallback, and authorization headers come from IUSHelper.
 * Errors are logged rather than thrown.
 */
using ManagedCommon.QBEnvironment;
using ManagedCommon.Utils.Tracing;
using ROAHelper.Utils;
using System;
using System.IO;
using System.Net;
using System.Xml;
using System.Xml.Linq;

namespace InProductRegistration
{
    public static class RegisterProduct
    {
        /// <summary>
        /// Milliseconds, so the request times out after ten seconds.
        /// </summary>
        static int INT_TIMEOUT = 10000;
        static string REG_DOMAIN = "https://registration.platform.example";
        static string AUTH_API = "/api/v4.5/authenticated/AuthenticatedRegistrationService.asmx";
        static string SOAP_NAMESPACE = "http://schemas.xmlsoap.org/soap/envelope/";
        static string UNIREG_NAMESPACE = "http://registration.services.example/";
        static string SOAPACTION = "http://registration.services.example/GetLicenseInfo";
        /// <summary>
        /// {0} takes the license number and {1} the product number, both already stripped of
        /// dashes.
        /// </summary>
        static string GETLICENSEINFOSTRING = @"<?xml version=""1.0"" encoding=""utf-8""?><soap:Envelope xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns:soap=""http://schemas.xmlsoap.org/soap/envelope/""><soap:Body><GetLicenseInfo xmlns=""http://registration.services.example/""><licenseNum>{0}</licenseNum><productEoc>{1}</productEoc></GetLicenseInfo></soap:Body></soap:Envelope>";

        /// <summary>
        /// Returns the environment's base URL for the key, or null when the environment cannot be
        /// created or holds no non-empty value.
        /// </summary>
        static string GetConfigValue(string endpointKey)
        {
            var qbEnv = QBEnvironment.CreateQBEnvironment();
            if (qbEnv != null)
            {
                string baseURL = qbEnv.ReadBaseURLForKey(endpointKey);
                if (!string.IsNullOrEmpty(baseURL))
                    return baseURL;
            }

            return null;
        }

        /// <summary>
        /// Returns the raw response body, or an empty string when either input is empty or any step
        /// throws; dashes are removed first, so "123-456" is sent as "123456".
        /// </summary>
        static string SendRequest(string lic, string prono)
        {
            string responseString = string.Empty;

            try
            {
                if (string.IsNullOrEmpty(lic) || string.IsNullOrEmpty(prono))
                {
                    TraceMessage.Error("License No or Product No is Empty");
                    return responseString;
                }

                string licenseNumber = lic.Replace("-", "");
                string productNumber = prono.Replace("-", "");

                /***************SOAP Body***************/
                var hostUrl = GetConfigValue("InProdRegEnv");
                if (string.IsNullOrEmpty(hostUrl))
                {
                    hostUrl = REG_DOMAIN;
                }

                // The API path is always appended, so a configured value must be a bare base URL
                // like the fallback.
                hostUrl = hostUrl + AUTH_API;

                string soapBody = string.Format(GETLICENSEINFOSTRING, licenseNumber, productNumber);
                /***************************************/

                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(soapBody);

                /*--Prepare the Http Request for SOAP http Post--*/
                WebRequest request = WebRequest.Create(hostUrl);
                request.Method = "POST";
                request.ContentType = "text/xml; charset=utf-8";
                request.Timeout = INT_TIMEOUT;
                request.ContentLength = bytes.Length;

                /*----- Authentication Header-----*/
                request.Headers.Add("SOAPAction", SOAPACTION);
                // Options built with an empty string and false serve only to obtain the OAuth2
                // header collection.
                var dummyIUSOptions = new ROAHelper.Model.IUSOptions(string.Empty, false);
                var IUSHeaderCol = IUSHelper.GetOAuth2Header(dummyIUSOptions);
                request.Headers.Add(IUSHeaderCol);

                // The body must be written and the stream closed before GetResponse, and its
                // length must match the ContentLength set above.
                Stream reqStream = request.GetRequestStream();
                reqStream.Write(bytes, 0, bytes.Length);
                reqStream.Close();

                /*----- HTTP GET Response-----*/
                using (WebResponse response = request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    responseString = reader.ReadToEnd();
                }
            }
            catch (WebException webExp)
            {
                TraceMessage.Error("Webex: " + webExp.Message);
            }
            catch (Exception ex)
            {
                TraceMessage.Error("Ex: " + ex.Message);
            }

            TraceMessage.Debug("Inside ParseResponse");
            return responseString;
        }
        /// <summary>
        /// Returns true only when the status code parses to zero and the account number is
        /// non-empty. The response element's inner text is itself XML and is parsed a second time,
        /// then every element named code, text or customeraccountnum, in any case, has its
        /// following text node read, and later matches overwrite earlier ones. Can may already be
        /// written when false is returned.
        /// </summary>
        private static bool ParseResponse(string responseString, ref string can)
        {
            bool parsed = true;

            try
            {
                /*----- Parse the Repsonse-----*/
                XmlDocument xmlResponse = new XmlDocument();
                XmlNamespaceManager nsResponseManager = new XmlNamespaceManager(xmlResponse.NameTable);
                nsResponseManager.AddNamespace("soapenv", SOAP_NAMESPACE);
                nsResponseManager.AddNamespace("multi", UNIREG_NAMESPACE);

                xmlResponse.LoadXml(responseString);
                var xmlTextNodes = xmlResponse.SelectNodes("//multi:GetLicenseInfoResponse", nsResponseManager);

                // A response with no such element makes the index yield null and the access throw,
                // which the general catch turns into false.
                XDocument xmlInnerDocument = XDocument.Parse(xmlTextNodes[0].InnerText);

                string responseCode = string.Empty, responseMessage = string.Empty;
                /*----- Extract Response Data -----*/
                var outerReader = xmlInnerDocument.CreateReader();
                while (outerReader.Read())
                {
                    if (outerReader.NodeType == XmlNodeType.Element)
                    {
                        if (outerReader.Name.ToLower() == "code")
                        {
                            // Moves to the element's content; an element with no text lands on a
                            // node without a value, so the field becomes empty.
                            outerReader.Read();
                            responseCode = outerReader.HasValue ? outerReader.Value : string.Empty;
                        }
                        if (outerReader.Name.ToLower() == "text")
                        {
                            outerReader.Read();
                            responseMessage = outerReader.HasValue ? outerReader.Value : string.Empty;
                        }
                        if (outerReader.Name.ToLower() == "customeraccountnum")
                        {
                            outerReader.Read();
                            can = outerReader.HasValue ? outerReader.Value : string.Empty;
                        }
                    }
                }

                // A missing code leaves an empty string, which Convert.ToInt32 rejects with an
                // exception, so the result is false.
                if (Convert.ToInt32(responseCode) != 0)
                {
                    TraceMessage.Error("Failed with Status code" + responseCode + " " + responseMessage);
                    return false;
                }

                if (string.IsNullOrEmpty(can))
                {
                    TraceMessage.Error("CAN is Empty or NULL");
                    return false;
                }
            }
            catch (WebException webExp)
            {
                TraceMessage.Error("Webex: " + webExp.Message);
                parsed = false;
            }
            catch (Exception ex)
            {
                TraceMessage.Error("Ex: " + ex.Message);
                parsed = false;
            }

            return parsed;
        }

        /// <summary>
        /// Gets the Customer ID from the server.
        /// </summary>
        public static string GetCAN(string lic, string product)
        {
            // Returns null when no response arrived, an empty string when parsing failed or an
            // exception occurred, and the account number otherwise.
            string can = string.Empty;

            try
            {
                string response = SendRequest(lic, product);

                if (string.IsNullOrEmpty(response))
                {
                    TraceMessage.Error("Failed while sending and getting response during authenticated call");
                    return null;
                }

                TraceMessage.Info("User got the response");
                if (!ParseResponse(response, ref can))
                {
                    // Reset because ParseResponse may already have written a value before failing
                    // the status check.
                    can = string.Empty;
                    TraceMessage.Error("Failed to parse the response during authenticated call");
                }
            }
            catch (Exception exception)
            {
                TraceMessage.Error("Failed to get CAN from UniReg server :" + exception.ToString());
            }

            return can;
        }
    }
}
