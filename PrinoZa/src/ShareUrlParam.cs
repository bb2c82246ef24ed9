using System;

namespace PrinoZa.ShareUrl
{
    /// <summary>
    /// The mppFile parameter of a share link, "consumer://id", with the id escaped so the link
    /// stays one query value.
    /// </summary>
    public static class ShareUrlParam
    {
        public static string Generate(CloudItem item)
        {
            return item.cloudConsumer + "://" + Uri.EscapeDataString(item.Id);
        }

        /// <summary>
        /// Reads an unescaped parameter; the name is the last segment of the id.
        /// </summary>
        public static CloudItem Parse(string param, string consumerName)
        {
            var id = param.Substring(param.IndexOf("://") + 3);
            return new CloudItem()
            {
                cloudConsumer = consumerName,
                Id = id,
                UniqueId = id,
                Name = id.Substring(id.LastIndexOf('/') + 1),
                isFolder = false
            };
        }
    }
}
