using UnityEngine;

namespace ZenmeNix {
    /// <summary>
    /// Clones the selected analytics prefab in Awake and exposes static wrappers that do nothing
    /// until that has happened.
    /// </summary>
    public class AnalyticsPlugin : MonoBehaviour {
        [SerializeField]
        private GAPrefabs googleAnalyticsPrefabs;
        private static GoogleAnalyticsV3 ga;

        [SerializeField]
        private bool updateSettingsOnRuntime = true;


        /// <summary>
        /// GetPrefab always returns prodPrefab; testPrefab is serialized but never used.
        /// </summary>
        [System.Serializable]
        public class GAPrefabs {
            public GameObject testPrefab;
            public GameObject prodPrefab;

            public GameObject GetPrefab() {
                return prodPrefab;
            }
        }


        /// <summary>
        /// Ссылка на интерфейс отправки событий в Google Analytics.
        /// </summary>
        public static GoogleAnalyticsV3 GoogleAnalytics
        {
            // Null until an AnalyticsPlugin has woken, or if the cloned prefab has no
            // GoogleAnalyticsV3 component.
            get { return ga; }
        }

        /// <summary>
        /// Set in Awake even when ga is null, so the wrappers below can still reach a null ga after
        /// Init is true.
        /// </summary>
        public static bool Init { get; private set; }

        void Awake() {
            // The source prefab is turned off before cloning so the copy's Awake and OnEnable wait
            // until bundle settings are filled in; the source is turned back on right after.
            googleAnalyticsPrefabs.GetPrefab().SetActive(false);
            var analyticsGameObject = Instantiate(googleAnalyticsPrefabs.GetPrefab()) as GameObject;
            googleAnalyticsPrefabs.GetPrefab().SetActive(true);
            ga = analyticsGameObject.GetComponent<GoogleAnalyticsV3>();

            // When updateSettingsOnRuntime is true, the bundle id and version read from the device
            // replace the values stored in the prefab before the copy becomes active.
            if(ga != null && updateSettingsOnRuntime) {
                ga.bundleIdentifier = DeviceTools.GetBundleIdentifier();
                ga.bundleVersion = DeviceTools.GetBundleVersion();
            }

            // Activating the copy only now makes its startup code see the values set above.
            analyticsGameObject.SetActive(true);
            Init = true;
        }




        #region HelperMethods

        /// <summary>
        /// Запускает сессию в Google Analytics.
        /// </summary>
        public static void StartSession() {
            // Each wrapper returns without error before Awake has run, so early calls are dropped,
            // not queued.
            if(!Init)
                return;

            ga.StartSession();
        }

        /// <summary>
        /// Останавливает сессию в Google Analytics.
        /// </summary>
        public static void StopSession() {
            if(!Init)
                return;

            ga.StopSession();
        }

        /// <summary>
        /// Отправляет событие просмотра экрана в Google Analytics.
        /// </summary>
        /// <param name="title">Наименование экрана.</param>
        public static void LogScreen(string title) {
            if(!Init)
                return;

            ga.LogScreen(title);
        }

        /// <summary>
        /// Отправляет событие в Google Analytics.
        /// </summary>
        public static void LogEvent(string eventCategory, string eventAction, string eventLabel, long value = 0) {
            if(!Init)
                return;

            ga.LogEvent(eventCategory, eventAction, eventLabel, value);
        }

        /// <summary>
        /// Групирует события и отправляет в Google Analytics.
        /// </summary>
        /// <param name="transID">Уникальный номер транзакции.</param>
        /// <param name="name">Наименование товара.</param>
        /// <param name="sku">Артикул товара.</param>
        /// <param name="category">Раздел анализа.</param>
        /// <param name="price">Цена товара.</param>
        /// <param name="quantity">Кол-во товара.</param>
        /// <param name="currencyCode">Идентификатор валюты.</param>
        public static void LogItem(string transID, string name, string sku, string category, double price,
            long quantity, string currencyCode) {
            if(!Init)
                return;

            ga.LogItem(transID, name, sku, category, price, quantity, currencyCode);
        }

        /// <summary>
        /// Групирует события и отправляет в Google Analytics.
        /// </summary>
        /// <param name="transID">Уникальный номер транзакции.</param>
        /// <param name="name">Наименование товара.</param>
        /// <param name="sku">Артикул товара.</param>
        /// <param name="category">Раздел анализа.</param>
        /// <param name="price">Цена товара.</param>
        /// <param name="quantity">Кол-во товара.</param>
        public static void LogItem(string transID, string name, string sku, string category, double price,
            long quantity) {
            // Passes a null currency code to the full overload.
            LogItem(transID, name, sku, category, price, quantity, null);
        }

        /// <summary>
        /// Доавбляет события транзакции для отправки в Google Analytics.
        /// </summary>
        /// <param name="transID">Уникальный номер транзакции.</param>
        /// <param name="affiliation">Представительство.</param>
        /// <param name="revenue">Конечная цена.</param>
        /// <param name="tax">Налоги.</param>
        /// <param name="shipping">Вознаграждение.</param>
        /// <param name="currencyCode">Идентификатор валюты.</param>
        public static void LogTransaction(string transID, string affiliation, double revenue, double tax,
            double shipping, string currencyCode) {
            if(!Init)
                return;

            ga.LogTransaction(transID, affiliation, revenue, tax, shipping, currencyCode);
        }

        /// <summary>
        /// Доавбляет события транзакции для отправки в Google Analytics.
        /// </summary>
        /// <param name="transID">Уникальный номер транзакции.</param>
        /// <param name="affiliation">Представительство.</param>
        /// <param name="revenue">Конечная цена.</param>
        /// <param name="tax">Налоги.</param>
        /// <param name="shipping">Вознаграждение.</param>
        public static void LogTransaction(string transID, string affiliation, double revenue, double tax,
            double shipping) {
            // Passes a null currency code to the full overload.
            LogTransaction(transID, affiliation, revenue, tax, shipping, null);
        }

        #endregion
    }
}
