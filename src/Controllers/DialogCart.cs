/*
 * Purchase cart dialog that exposes a serialized product id and a settable purchase status, and
 * receives a scene-level cache and an in-app purchase manager by injection; its Setup, OnEnable
 * and OnDisable bodies are empty.
 */
using RoadTrip2017.Game;
using RoadTrip2017.IAP;
using UnityEngine;
namespace RoadTrip2017.Controllers
{
    public class DialogCart : DialogBase<DialogCart, Views.DialogCart>
    {
        [Zenject.InjectAttribute] CacheSceneLevels cachedSceneLevels;
        [Zenject.InjectAttribute] InAppPurchaseManager inAppPurchaseManager;

        [SerializeField] private string productId;
        public string ProductId
        {
            get { return productId; }
        }

        /// <summary>
        /// CartStatus starts as None, the first member, until a caller assigns another value.
        /// </summary>
        public enum Status
        {
            None,
            PurchaseCompleted,
            PurchaseFail
        }

        public Status CartStatus { get; set; }

        public void OnEnable()
        {

        }

        public void OnDisable()
        {
            
        }
        
        public override void Setup()
        {
        }
    }
}
