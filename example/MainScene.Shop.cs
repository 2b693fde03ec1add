using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static SceneKit;

// The shop's part of the Main scene: the onClick calls Unity's inspector would give its buttons.
public static partial class MainScene
{
    static void ShopButtons(ShopManager shop, ProductObject product)
    {
        for (int category = 1; category <= 7; category++)
        {
            int n = category;
            Make<Button>("Category" + n, shop.menuObject.transform).onClick.AddListener(() => shop.ChangeCategory(n));
        }
        ClickCall.Add(product.BuyButton, product, nameof(ProductObject.LevelUp));
        ClickCall.Add(product.imageButton.GetComponent<Button>(), product, nameof(ProductObject.SetObject));
        ClickCall.Add(shop.BuyButton, shop, nameof(ShopManager.BuyProduct));
    }
}

// A button's persistent onClick call as the inspector stores it (target and method), so it is cloned with
// the button and calls the clone's own target.
public class ClickCall : MonoBehaviour
{
    public Button button;
    public Object target;
    public string method;

    public static void Add(Button button, Object target, string method)
    {
        ClickCall call = button.gameObject.AddComponent<ClickCall>();
        call.button = button;
        call.target = target;
        call.method = method;
    }

    void Awake()
    {
        button.onClick.AddListener((UnityAction)System.Delegate.CreateDelegate(typeof(UnityAction), target, method));
    }
}
