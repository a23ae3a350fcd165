/*
 * Parses one exchange event from server JSON: its event settings, plus one ExchangeItemData per
 * child of the "setting" node, kept in server order. With the parameterless constructor or a null
 * node, both properties return null.
 */
using System.Collections.Generic;
using SimpleJSON;

public class ExchangeItemSetting
{
    private ExchangeSetting m_settings;
    private List<ExchangeItemData> m_exchangeItemDataList;

    public ExchangeItemSetting()
    {
    }

    public ExchangeItemSetting(JSONNode node)
    {
        if (node != null)
        {
            m_settings = new ExchangeSetting(node);
            m_exchangeItemDataList = new List<ExchangeItemData>();
            JSONNode settingNode = node["setting"];
            if (settingNode != null)
            {
                var nodes = settingNode.GetNodes();
                foreach (JSONNode itemNode in nodes)
                {
                    m_exchangeItemDataList.Add(new ExchangeItemData(itemNode));
                }

            }
        }
    }

    public List<ExchangeItemData> ExchangeItemDataList
    {
        get { return m_exchangeItemDataList; }
    }

    public ExchangeSetting ExchangeSettings
    {
        get { return m_settings; }
    }
}
