using MoreMountains.Tools;
using System.Collections.Generic;
using UnityEngine;

public class ShopDatas : MMPersistentSingleton<ShopDatas>
{
    public List<ShopData> shopDatas = new();
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
