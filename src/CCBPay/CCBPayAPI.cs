/*
 * Builds, signs and sends scan-code payment, payment-query and refund requests to the bank
 * gateway, and turns its JSON replies into CCBPayResultModel or CCBRefundModel. ScanPay and
 * QueryPay validate their input and collect transaction fields in a dictionary. They sign those
 * fields through ApiParamSign, wrap the result with merchant, POS and branch fields, and post it
 * either directly with ESHttpClient or through a SOAP proxy at the merchant's MobilePayProxyURL.
 * RefundPay skips signing and instead AES-encrypts a merchant&order&amount string through Encry
 * and EncodeAES. Bad input returns null, and nothing here catches errors from the transport or
 * from JSON parsing.
 */
using CCB_B2CPay_Util;
using telneVan.CCBPay.Model;
using telneVan.PayUtils;
using telneVan.PayUtils.MobilePayConfig;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace telneVan.CCBPay
{
    /// <summary>
    /// Every member is static and holds no state; configuration and merchant credentials arrive as
    /// arguments on each call.
    /// </summary>
    public class CCBPayAPI
    {
        #region 建行扫码支付

        #region 建行扫码支付

        /// <summary>
        /// 建行一付通扫码、刷卡支付
        /// </summary>
        /// <param name="payConfig">接口配置</param>
        /// <param name="merchantInfo">商户信息</param>
        /// <param name="authCode">付款码</param>
        /// <param name="merchantOrderCode">支付订单号</param>
        /// <param name="payAmount">支付限额，以元为单位</param>
        /// <param name="isProxy">是否通过代理转发</param>
        /// <returns></returns>
        public static CCBPayResultModel ScanPay(CCBPayConfig payConfig, PayMerchant merchantInfo,
            string authCode, string merchantOrderCode, string payAmount, bool isProxy)
        {
            // Passing null goods details means no goods_detail_ali field is added to the signed
            // parameters.
            return ScanPay(payConfig, merchantInfo, authCode, merchantOrderCode, payAmount, null, isProxy);
        }

        /// <summary>
        /// 建行一付通扫码、刷卡支付
        /// </summary>
        /// <param name="payConfig">接口配置</param>
        /// <param name="merchantInfo">商户信息</param>
        /// <param name="authCode">付款码</param>
        /// <param name="merchantOrderCode">支付订单号</param>
        /// <param name="payAmount">支付限额，以元为单位</param>
        /// <param name="goodsDetails">商品具体信息</param>
        /// <param name="isProxy">是否通过代理转发</param>
        /// <returns></returns>
        public static CCBPayResultModel ScanPay(CCBPayConfig payConfig, PayMerchant merchantInfo,
                    string authCode, string merchantOrderCode, string payAmount, List<GoodsDetailAlipayModel> goodsDetails, bool isProxy)
        {
            // Returns null instead of throwing, so callers must treat null as "request not sent".
            if (payConfig == null)
            {
                return null;
            }

            // All three merchant fields are required: the code and POS code go into the outer post
            // data, and the key signs ccbParam.
            if (merchantInfo == null || string.IsNullOrWhiteSpace(merchantInfo.MerchantCode) ||
                string.IsNullOrWhiteSpace(merchantInfo.MerchantKey) || string.IsNullOrWhiteSpace(merchantInfo.MerchantPosCode))
            {
                return null;
            }

            decimal amount;
            // payAmount must parse as a decimal above zero, so "0", "-1" or "abc" return null. The
            // original string, not the parsed value, goes into AMOUNT, so "1.50" is sent as
            // "1.50".
            if (!decimal.TryParse(payAmount, out amount) || amount <= 0)
            {
                return null;
            }

            // The same dictionary is joined for the log line and signed for the request, so the
            // logged fields match the signed ones. TXCODE PAY100 marks a payment, against PAY101
            // in QueryPay.
            Dictionary<string, string> ccbParam = new Dictionary<string, string>()
            {
                { "MERFLAG", "1" },
                { "ORDERID", merchantOrderCode },
                { "QRCODE", authCode },
                { "AMOUNT", payAmount.ToString() },
                { "TXCODE", "PAY100" },
            };

            if (goodsDetails != null)
            {
                for (int i = 0; i < goodsDetails.Count; i++)
                {
                    // Changes the caller's item objects in place. The cast truncates toward zero,
                    // so a quantity of 2.7 is stored back as 2.
                    goodsDetails[i].quantity = (int)goodsDetails[i].quantity;
                    // Rounds the price to two decimals by formatting and re-parsing in the current
                    // culture: 3.456 becomes "3.46" and then 3.46.
                    goodsDetails[i].price = decimal.Parse(goodsDetails[i].price.ToString("F2"));
                    if (string.IsNullOrWhiteSpace(goodsDetails[i].goods_name))
                    {
                        // A blank name is replaced by the goods id, so every serialized item
                        // carries a name.
                        goodsDetails[i].goods_name = goodsDetails[i].goods_id;
                    }
                }

                // The whole item list travels as one JSON string inside the signed parameters.
                ccbParam.Add("goods_detail_ali", JsonConvert.SerializeObject(goodsDetails));
            }

            // Joins entries as key=value pairs separated by '&', e.g.
            // MERFLAG=1&ORDERID=A1&QRCODE=...; DefaultIfEmpty keeps Aggregate from throwing on an
            // empty sequence.
            string ccbParamString = ccbParam.Select(pair => pair.Key + "=" + pair.Value).DefaultIfEmpty("").Aggregate((a, b) => a + "&" + b);

            LogHelper.WriteServiceLog("[" + merchantOrderCode + "]建行交易接口ccbParam参数：" + ccbParamString);

            // Only ccbParam is signed; MERCHANTID, POSID and BRANCHID are sent as plain fields
            // beside it.
            string postData = "MERCHANTID=" + merchantInfo.MerchantCode + "&POSID=" + merchantInfo.MerchantPosCode + "&BRANCHID=" + payConfig.Organization + "&ccbParam=" + ApiParamSign(ccbParam, merchantInfo.MerchantKey);

            LogHelper.WriteServiceLog("发送给建行的最终交易参数：" + postData);

            if (isProxy)
            {
                // The proxy receives the target URL, body and content type, and makes the gateway
                // call on this side's behalf.
                Hashtable paramTable = new Hashtable
                {
                    { "requestURL", payConfig.ScanURL},
                    { "postData", postData},
                    { "contentType", "application/x-www-form-urlencoded"},
                };

                // This proxy path does not pass PlatformTimeout; only the direct post below uses
                // it.
                string respString = SoapWSHelper.QuerySoapWebServiceString(merchantInfo.MobilePayProxyURL, "MobilePayProxy", paramTable);

                LogHelper.WriteServiceLog("建行返回的报文：" + respString);

                CCBPayResultModel result = JsonConvert.DeserializeObject<CCBPayResultModel>(respString);

                return result;
            }
            else
            {
                // Posts straight to ScanURL, bounded by the configured PlatformTimeout.
                string respString = ESHttpClient.HttpUrlPost(postData, payConfig.ScanURL, "application/x-www-form-urlencoded", payConfig.PlatformTimeout);

                LogHelper.WriteServiceLog("建行返回的报文：" + respString);

                CCBPayResultModel result = JsonConvert.DeserializeObject<CCBPayResultModel>(respString);

                return result;
            }
        }

        #endregion

        #region 建行主扫支付结果查询

        /// <summary>
        /// 建行扫码支付交易查询
        /// </summary>
        /// <param name="payConfig">接口配置实例</param>
        /// <param name="merchantInfo">商户信息</param>
        /// <param name="merchantOrderCode">商户交易订单号</param>
        /// <param name="platformOrderCode">平台交易订单号</param>
        /// <param name="payType">支付类型，支付宝：ALIPAY；微信：WECHAT</param>
        /// <param name="queryCount">查询次数，首次：1； 第二次2；第三次3</param>
        /// <param name="isProxy">是否通过代理转发</param>
        /// <returns></returns>
        public static CCBPayResultModel QueryPay(CCBPayConfig payConfig, PayMerchant merchantInfo,
                        string merchantOrderCode, string platformOrderCode, string payType, int queryCount, bool isProxy)
        {
            if (payConfig == null)
            {
                return null;
            }

            if (merchantInfo == null || string.IsNullOrWhiteSpace(merchantInfo.MerchantCode) ||
                string.IsNullOrWhiteSpace(merchantInfo.MerchantKey) || string.IsNullOrWhiteSpace(merchantInfo.MerchantPosCode))
            {
                return null;
            }

            // Defaults to 2, so WECHAT and any unrecognised payType both send code 2; for example,
            // "JD" yields 2.
            int QRCODETYPE = 2;
            // payType must not be null because ToUpper is called on it. Matching ignores case, so
            // "alipay" maps to 3.
            switch (payType.ToUpper())
            {
                case "WECHAT":
                    QRCODETYPE = 2;
                    break;
                case "ALIPAY":
                    QRCODETYPE = 3;
                    break;
                case "UNIONPAY":
                    QRCODETYPE = 4;
                    break;
            }

            Dictionary<string, string> ccbParam = new Dictionary<string, string>()
            {
                { "MERFLAG", "1" },
                { "ORDERID", merchantOrderCode },
                { "QRYTIME", queryCount.ToString() },
                { "QRCODETYPE", QRCODETYPE.ToString() },
                { "TXCODE", "PAY101" },
            };

            string ccbParamString = ccbParam.Select(pair => pair.Key + "=" + pair.Value).DefaultIfEmpty("").Aggregate((a, b) => a + "&" + b);


            LogHelper.WriteServiceLog("[" + merchantOrderCode + "]建行查询接口ccbParam参数：" + ccbParamString);

            // Uses the same envelope and signing as ScanPay, posted to QueryURL, which
            // CCBPayConfig builds from the same address as ScanURL.
            string postData = "MERCHANTID=" + merchantInfo.MerchantCode + "&POSID=" + merchantInfo.MerchantPosCode + "&BRANCHID=" + payConfig.Organization + "&ccbParam=" + ApiParamSign(ccbParam, merchantInfo.MerchantKey);

            LogHelper.WriteServiceLog("发送给建行的最终查询参数：" + postData);

            if (isProxy)
            {
                Hashtable paramTable = new Hashtable
                {
                    { "requestURL", payConfig.QueryURL},
                    { "postData", postData},
                    { "contentType", "application/x-www-form-urlencoded"},
                };

                string respString = SoapWSHelper.QuerySoapWebServiceString(merchantInfo.MobilePayProxyURL, "MobilePayProxy", paramTable);

                LogHelper.WriteServiceLog("建行返回的报文：" + respString);

                CCBPayResultModel result = JsonConvert.DeserializeObject<CCBPayResultModel>(respString);

                return result;
            }
            else
            {
                string respString = ESHttpClient.HttpUrlPost(postData, payConfig.QueryURL, "application/x-www-form-urlencoded", payConfig.PlatformTimeout);

                LogHelper.WriteServiceLog("建行返回的报文：" + respString);

                CCBPayResultModel result = JsonConvert.DeserializeObject<CCBPayResultModel>(respString);

                return result;
            }
        }

        #endregion

        #region 建行扫码支付退款结果

        /// <summary>
        /// 建行扫码支付退款交易
        /// </summary>
        /// <param name="payConfig">接口配置实例</param>
        /// <param name="merchantInfo">商户信息</param>
        /// <param name="platformOrderCode">平台交易订单号</param>
        /// <param name="merchantOrderCode">商户交易订单号</param>
        /// <param name="refundOrderCode">商户交易订单号</param>
        /// <param name="payAmount">支付限额，以元为单位</param>
        /// <param name="isProxy">是否通过代理转发</param>
        /// <returns></returns>
        public static CCBRefundModel RefundPay(CCBPayConfig payConfig, PayMerchant merchantInfo,
            string platformOrderCode, string merchantOrderCode, string refundOrderCode, string payAmount, bool isProxy)
        {
            if (payConfig == null)
            {
                return null;
            }

            // Only the merchant code is checked, because this path neither signs with MerchantKey
            // nor sends MerchantPosCode.
            if (merchantInfo == null || string.IsNullOrWhiteSpace(merchantInfo.MerchantCode))
            {
                return null;
            }

            decimal amount;
            // Here the parsed decimal is what gets sent, so "+10" becomes "10". Decimal keeps
            // trailing zeros, so "10.50" stays "10.50".
            if (!decimal.TryParse(payAmount, out amount) || amount <= 0)
            {
                return null;
            }

            Dictionary<string, string> ccbParam = new Dictionary<string, string>()
            {
                { "CUST_ID", merchantInfo.MerchantCode },
                { "ORDER", merchantOrderCode },
                { "MONEY", amount.ToString() },
            };

            // 组织参数
            string fundParams = merchantInfo.MerchantCode + "&" + merchantOrderCode + "&" + amount.ToString();
            ccbParam.Add("fundParams", Encry(fundParams, "REFUND_ENCRYPT_KEY_PLACEHOLDER_1"));

            // fundParams is the merchant code, order code and amount joined by '&', e.g.
            // "M1&O1&10", AES-encrypted by Encry and Base64-encoded. UrlEncode is needed because
            // Base64 output can contain '+', '/' and '=', which a form body would otherwise
            // misread.
            string postData = "fundParams=" + HttpUtility.UrlEncode(Encry(fundParams, "REFUND_ENCRYPT_KEY_PLACEHOLDER_1"));
            if (isProxy)
            {
                Hashtable paramTable = new Hashtable
                {
                    { "requestURL", payConfig.PayRefundURL },
                    { "postData", postData},
                    { "contentType", "application/x-www-form-urlencoded"},
                };

                // Same proxy call as the payment paths, but neither the request nor the reply is
                // logged on the refund path.
                string respString = SoapWSHelper.QuerySoapWebServiceString(merchantInfo.MobilePayProxyURL, "MobilePayProxy", paramTable);

                CCBRefundModel result = JsonConvert.DeserializeObject<CCBRefundModel>(respString);

                return result;
            }
            else
            {
                string respString = ESHttpClient.HttpUrlPost(postData, payConfig.PayRefundURL,
                    "application/x-www-form-urlencoded", payConfig.PlatformTimeout, Encoding.Default, false);

                CCBRefundModel result = JsonConvert.DeserializeObject<CCBRefundModel>(respString);

                return result;
            }
        }

        #endregion

        #region 建行CCBParam签名
        /// <summary>
        /// 建行API接口支付参数签名
        /// </summary>
        /// <param name="signParm"></param>
        /// <param name="mchKey"></param>
        /// <returns></returns>
        private static string ApiParamSign(Dictionary<string, string> signParm, string mchKey)
        {
            try
            {
                // Must join entries in the same key=value&... form as the log strings, so the
                // signed text matches what was logged.
                string signParam = signParm.Select(pair => pair.Key + "=" + pair.Value).DefaultIfEmpty("").Aggregate((a, b) => a + "&" + b);

                CCBPayUtil ccbUtil = new CCBPayUtil();
                // makeCCBParam from CCB_B2CPay_Util turns the plain string and the merchant key
                // into the value placed after ccbParam= in the post data.
                return ccbUtil.makeCCBParam(signParam, mchKey);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 建行API接口支付参数签名
        /// </summary>
        /// <param name="encryptString">待加密的字符串</param>
        /// <param name="sKey">加密秘钥</param>
        /// <returns>返回结果码</returns>
        private static string CCBDESEncrypt(string encryptString, string sKey)
        {
            //返回值
            string val = string.Empty;
            //设置密钥及密钥向量
            byte[] key = null;
            byte[] iv = { 0x12, 0x34, 0x56, 0x78, 0x90, 0xAB, 0xCD, 0xEF };
            try
            {
                // Takes the first 8 characters of sKey as the DES key; a key shorter than 8
                // characters makes Substring throw.
                key = System.Text.Encoding.UTF8.GetBytes(sKey.Substring(0, 8));
                //创建相关变量
                using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
                {
                    des.Mode = CipherMode.ECB;

                    // Text is encoded as UTF-16 big-endian, and the following lines prepend the FE
                    // FF byte order mark before encryption.
                    byte[] inputByteArray = System.Text.Encoding.GetEncoding("utf-16be").GetBytes(encryptString);
                    // 拼上BOM 头
                    using (System.IO.MemoryStream memstream = new System.IO.MemoryStream())
                    {
                        List<byte> _inputByteList = new List<byte>();
                        _inputByteList.Add(0xfe);
                        _inputByteList.Add(0xff);
                        _inputByteList.AddRange(inputByteArray.ToList());
                        CryptoStream cStream = new CryptoStream(memstream, des.CreateEncryptor((byte[])key, (byte[])iv), CryptoStreamMode.Write);
                        cStream.Write(_inputByteList.ToArray(), 0, _inputByteList.Count);
                        // FlushFinalBlock pads and writes the last block; without it the memory
                        // stream would miss the final ciphertext block.
                        cStream.FlushFinalBlock();
                        string _encode = Convert.ToBase64String(memstream.ToArray());
                        //按76位换行
                        int count = _encode.Length / 76;
                        // Rounds up to whole 76-character lines. A Base64 length of 160 gives
                        // count 3: two full lines each ending in a newline, then a final
                        // 8-character line. A length of exactly 152 gives 2 lines with no trailing
                        // newline.
                        count += (_encode.Length % 76) > 0 ? 1 : 0;
                        StringBuilder _ret = new StringBuilder();
                        for (int i = 0; i < count; i++)
                        {
                            if (_encode.Length > (i + 1) * 76)
                                _ret.Append(_encode.Substring(i * 76, 76) + Environment.NewLine);
                            else
                                _ret.Append(_encode.Substring(i * 76, (_encode.Length - i * 76)));
                        }
                        return _ret.ToString().Replace("+", ",");
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 建行接口转换
        /// </summary>
        /// <param name="text"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string Encry(string text, string key)
        {
            string thisiv = key;
            // Keys longer than 16 characters are split: the first 16 become the AES key and the
            // last 16 the IV, so a 32-character key uses characters 0–15 and 16–31. Otherwise the
            // same string serves as both key and IV, so it must be exactly 16 UTF-8 bytes or
            // setting the IV in EncodeAES throws.
            if (key.Length > 16)
            {
                thisiv = key.Substring(key.Length - 16);
                key = key.Substring(0, 16);
            }
            return EncodeAES(text, key, thisiv);
        }

        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="text"></param>
        /// <param name="key"></param>
        /// <param name="iv"></param>
        /// <returns></returns>
        public static string EncodeAES(string text, string key, string iv)
        {
            RijndaelManaged rijndaelCipher = new RijndaelManaged();
            rijndaelCipher.Mode = CipherMode.CBC;
            rijndaelCipher.Padding = PaddingMode.PKCS7;
            rijndaelCipher.KeySize = 128;
            rijndaelCipher.BlockSize = 128;
            byte[] pwdBytes = Encoding.UTF8.GetBytes(key);
            byte[] keyBytes = new byte[16];
            // The key bytes are cut or zero-padded to 16, so a 10-byte key gets six zero bytes
            // appended and a 20-byte key loses its last four.
            int len = pwdBytes.Length;
            if (len > keyBytes.Length)
            {
                len = keyBytes.Length;
            }
            Array.Copy(pwdBytes, keyBytes, len);
            rijndaelCipher.Key = keyBytes;
            // The IV is not padded like the key, so it must already be 16 bytes.
            rijndaelCipher.IV = Encoding.UTF8.GetBytes(iv);
            ICryptoTransform transform = rijndaelCipher.CreateEncryptor();
            byte[] plainText = Encoding.UTF8.GetBytes(text);
            // PKCS7 always adds padding, so an 8-byte plaintext gives one 16-byte block and 24
            // Base64 characters, while a 16-byte plaintext gives 32 bytes.
            byte[] cipherBytes = transform.TransformFinalBlock(plainText, 0, plainText.Length);
            return Convert.ToBase64String(cipherBytes);
        }

        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="text"></param>
        /// <param name="key"></param>
        /// <param name="iv"></param>
        /// <returns></returns>
        public static string DecodeAES(string text, string key, string iv)
        {
            RijndaelManaged rijndaelCipher = new RijndaelManaged();
            rijndaelCipher.Mode = CipherMode.CBC;
            rijndaelCipher.Padding = PaddingMode.PKCS7;
            rijndaelCipher.KeySize = 128;
            rijndaelCipher.BlockSize = 128;
            // Reverses EncodeAES: the same key cutting and padding and the same IV are required to
            // recover the UTF-8 text.
            byte[] tptext = Convert.FromBase64String(text);
            byte[] pwdBytes = Encoding.UTF8.GetBytes(key);
            byte[] keyBytes = new byte[16];
            int len = pwdBytes.Length;
            if (len > keyBytes.Length)
            {
                len = keyBytes.Length;
            }
            Array.Copy(pwdBytes, keyBytes, len);
            rijndaelCipher.Key = keyBytes;
            rijndaelCipher.IV = Encoding.UTF8.GetBytes(iv);
            ICryptoTransform transform = rijndaelCipher.CreateDecryptor();
            byte[] plainText = transform.TransformFinalBlock(tptext, 0, tptext.Length);
            return Encoding.UTF8.GetString(plainText);
        }
        #endregion
        #endregion

    }
}
