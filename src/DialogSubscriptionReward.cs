/*
 * With a theme, panel 1 shows and coin pile 2 is hidden; without one, pile 2 shows. In the chosen
 * pile, the child named after the count, for example "500", is activated if it exists.
 */
using UnityEngine;

public class DialogSubscriptionReward : DialogController
{
    [SerializeField]
    private GameObject m_Panel1;
    [SerializeField]
    private GameObject m_CoinPile1;
    [SerializeField]
    private GameObject m_CoinPile2;

    public void SetCoins(int count, bool hasTheme)
    {
        this.m_Panel1.SetActive(hasTheme);
        this.m_CoinPile2.SetActive(!hasTheme);
        Transform countChild = (!hasTheme) ? this.m_CoinPile2.transform.Find(count.ToString()) : this.m_CoinPile1.transform.Find(count.ToString());
        if (countChild != null)
        {
            countChild.gameObject.SetActive(true);
        }
    }
}
