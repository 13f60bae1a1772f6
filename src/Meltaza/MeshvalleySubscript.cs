using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using UnityEngine;
using norsavio;
using belnevia;
using Meltaza.API;

namespace Meltaza
{
    /// <summary>
    /// Holds the signed-in account and its token: asks for a sign-in when nobody is signed in,
    /// keeps the account's user info, and answers what the account can buy and has bought.
    /// The token is kept in PlayerPrefs, so the next start signs in with it.
    /// </summary>
    public class MeshvalleySubscript : Singleton<MeshvalleySubscript>
    {
        private const string TOKEN_KEY = "meshvalley_token";
        private const string ACCOUNT_KEY = "meshvalley_account";

        /// <summary>
        /// Pages the browser lands on after the checkout; the app itself never requests them.
        /// </summary>
        private const string PAYMENT_SUCCESS_URL = "https://www.backend.example/payment/success";
        private const string PAYMENT_CANCEL_URL = "https://www.backend.example/payment/cancel";

        /// <summary>
        /// One purchasable option flattened with the account's purchase of it, if any.
        /// </summary>
        public class CompactPurchasableOption
        {
            public bool active;
            public PaymentHistoryItem[] history;

            private readonly string _purchasableName;
            private readonly PurchaseOption _option;

            public CompactPurchasableOption(PurchasableItem purchasable, PurchaseOption option, UserPurchaseItem purchase)
            {
                _purchasableName = purchasable.name;
                _option = option;
                active = purchase != null && purchase.active;
                history = purchase?.paymentHistory;
            }

            public override string ToString()
            {
                // E.g. "Studio : Monthly, 9.90 / month".
                return $"{_purchasableName} : {_option.name}, {_option.price.ToString("0.00", CultureInfo.InvariantCulture)} / {_option.interval}";
            }
        }

        public event Action UserInfoUpdated;
        public event Action<string> UserLoggedIn;
        public event Action<string> UserLoggedOut;

        private MeltazaTokenAPIManager _manager;
        private string _account;
        private string _token;
        private UserInfo _userInfo;

        private void Awake()
        {
            _manager = gameObject.AddComponent<MeltazaTokenAPIManager>();
        }

        private void Start()
        {
            string account = PlayerPrefs.GetString(ACCOUNT_KEY, string.Empty);
            string token = PlayerPrefs.GetString(TOKEN_KEY, string.Empty);
            if (string.IsNullOrEmpty(token))
            {
                showLoginDialog();
            }
            else
            {
                signIn(account, token);
            }
        }

        /// <summary>
        /// Coming back to the app (e.g. from the checkout page) reloads the signed-in user's info.
        /// </summary>
        private async void OnApplicationFocus(bool hasFocus)
        {
            if (hasFocus && _userInfo != null)
            {
                UserInfo userInfo = await _manager.GetUserInfo();
                if (userInfo != null)
                {
                    _userInfo = userInfo;
                    UserInfoUpdated?.Invoke();
                }
            }
        }

        /// <summary>
        /// A card on the account's payment setup counts as a set payment.
        /// </summary>
        public bool IsPaymentSet()
        {
            // Parsed JSON can hold empty nested objects instead of null, so the card number decides.
            return _userInfo != null && _userInfo.paymentSetup != null && _userInfo.paymentSetup.cardInfo != null
                && !string.IsNullOrEmpty(_userInfo.paymentSetup.cardInfo.last4);
        }

        /// <summary>
        /// Every option of every purchasable, in server order; empty when nobody is signed in or
        /// the request fails.
        /// </summary>
        public async Task<List<CompactPurchasableOption>> GetPurchases()
        {
            var result = new List<CompactPurchasableOption>();
            if (string.IsNullOrEmpty(_token))
            {
                return result;
            }

            PurchasableItem[] purchasables = await _manager.GetPurchasables();
            UserPurchaseItem[] purchases = await _manager.GetUserPurchases();
            if (purchasables == null)
            {
                return result;
            }

            foreach (PurchasableItem purchasable in purchasables)
            {
                if (purchasable.options == null)
                {
                    continue;
                }

                foreach (PurchaseOption option in purchasable.options)
                {
                    UserPurchaseItem purchase = purchases == null
                        ? null
                        : Array.Find(purchases, p => p.purchasable == purchasable._id && p.option == option._id);
                    result.Add(new CompactPurchasableOption(purchasable, option, purchase));
                }
            }

            return result;
        }

        /// <summary>
        /// Opens the checkout page in the browser; nothing happens when the server gives no page.
        /// </summary>
        public async void PaymentChechout()
        {
            string url = await _manager.PaymentChechout(PAYMENT_SUCCESS_URL, PAYMENT_CANCEL_URL);
            if (!string.IsNullOrEmpty(url))
            {
                Application.OpenURL(url);
            }
        }

        private void showLoginDialog()
        {
            Canvas canvas = FindObjectOfType<Canvas>();
            LoginDialog.ShowLoginDialog(_manager, canvas != null ? canvas.transform : transform, onLoginPassed);
        }

        /// <summary>
        /// The login dialog hands over the token as its message; an empty account means cancelled.
        /// </summary>
        private void onLoginPassed(string account, string token)
        {
            if (!string.IsNullOrEmpty(account))
            {
                signIn(account, token);
            }
        }

        /// <summary>
        /// The token counts only once the user info loads with it; otherwise the account is signed
        /// out and a new sign-in is asked for.
        /// </summary>
        private async void signIn(string account, string token)
        {
            UserInfo userInfo = null;
            _manager.SetAccessToken(token);
            try
            {
                userInfo = await _manager.GetUserInfo();
            }
            catch (Exception e)
            {
                Debug.LogWarning(e.Message);
            }

            _account = account;
            if (userInfo == null)
            {
                signOut();
                showLoginDialog();
                return;
            }

            _token = token;
            _userInfo = userInfo;
            PlayerPrefs.SetString(ACCOUNT_KEY, account);
            PlayerPrefs.SetString(TOKEN_KEY, token);
            Debug.Log(account + ": " + MeltazaConstStrings.LOGIN_SUCCESS);
            UserLoggedIn?.Invoke(account);
        }

        private void signOut()
        {
            string account = _account;
            _manager.SetAccessToken(null);
            _account = null;
            _token = null;
            _userInfo = null;
            PlayerPrefs.SetString(ACCOUNT_KEY, string.Empty);
            PlayerPrefs.SetString(TOKEN_KEY, string.Empty);
            UserLoggedOut?.Invoke(account);
        }
    }
}
