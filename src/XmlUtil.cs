using System.IO;
using System.Reflection;
using System.Text;
using System.Xml.Serialization;

namespace SolnoNix
{
    /// <summary>
    /// XMLファイル処理ユーティリティクラス
    /// </summary>
    public class XmlUtil
    {
        /// <summary>
        /// オブジェクトをXMLのファイルに保存します。
        /// </summary>
        /// <param name="xmlFileName">XMLファイル名</param>
        /// <param name="obj">シリアライズしたいオブジェクト</param>
        public static void SaveAsFile(string xmlFileName, object obj)
        {
            //シリアライザーを作成（シリアライズしたいオブジェクトの型を指定します。）
            XmlSerializer serializer = new XmlSerializer(obj.GetType());
            //書き込むファイルを開く（UTF-8 BOM無し）
            using (StreamWriter sw = new StreamWriter(xmlFileName, false, Encoding.GetEncoding("utf-8")))
            {
                //シリアル化し、XMLファイルに保存する
                serializer.Serialize(sw, obj);
            }
        }

        /// <summary>
        /// XMLファイルからオブジェクトをデシリアライズ
        /// </summary>
        /// <typeparam name="T">オブジェクトの型</typeparam>
        /// <param name="xmlFileName">XMLファイル名</param>
        /// <returns>デシリアライズされたクラスのオブジェクト</returns>
        public static T LoadFromFile<T>(string xmlFileName) where T : class
        {
            //XmlSerializerオブジェクトを作成
            XmlSerializer serializer = new XmlSerializer(typeof(T));

            //読み込むファイルを開く（UTF-8）
            using (StreamReader sr = new StreamReader(xmlFileName, Encoding.GetEncoding("utf-8")))
            {
                //XMLファイルから読み込み、逆シリアル化する
                return (serializer.Deserialize(sr) as T);
            }
        }

        /// <summary>
        /// オブジェクトをXMLストリームに保存します。
        /// </summary>
        /// <param name="stream">書き込み先ストリーム</param>
        /// <param name="obj">シリアライズしたいオブジェクト</param>
        public static void SaveAsStream(Stream stream, object obj)
        {
            //シリアライザーを作成（シリアライズしたいオブジェクトの型を指定します。）
            XmlSerializer serializer = new XmlSerializer(obj.GetType());
            //書き込むファイルを開く（UTF-8 BOM無し）
            using (StreamWriter sw = new StreamWriter(stream, Encoding.GetEncoding("utf-8")))
            {
                //シリアル化し、XMLファイルに保存する
                serializer.Serialize(sw, obj);
            }
        }

        /// <summary>
        /// XMLストリームからオブジェクトをデシリアライズ
        /// </summary>
        /// <typeparam name="T">オブジェクトの型</typeparam>
        /// <param name="stream">読み込み元ストリーム</param>
        /// <returns>デシリアライズされたクラスのオブジェクト</returns>
        public static T LoadFromStream<T>(Stream stream) where T : class
        {
            //XmlSerializerオブジェクトを作成
            XmlSerializer serializer = new XmlSerializer(typeof(T));

            //読み込むファイルを開く（UTF-8）
            using (StreamReader sr = new StreamReader(stream, Encoding.GetEncoding("utf-8")))
            {
                //XMLファイルから読み込み、逆シリアル化する
                return (serializer.Deserialize(sr) as T);
            }
        }
        /// <summary>
        /// XMLファイルからオブジェクトAssemblyリソースへデシリアライズ
        /// </summary>
        /// <typeparam name="T">オブジェクトの型</typeparam>
        /// <param name="xmlResourceName">XMLファイル名</param>
        /// <returns>デシリアライズされたクラスのオブジェクト</returns>
        public static T LoadFromAssemblyResource<T>(string xmlResourceName) where T : class
        {
            //XmlSerializerオブジェクトを作成
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            // This is the assembly that contains XmlUtil, so the resource must be embedded there.
            // The name is namespace-qualified, e.g. "SolnoNix.Resources.LogMessageList.xml".
            Assembly myAssembly = Assembly.GetExecutingAssembly();
            // GetManifestResourceStream returns null for an unknown resource name, and Deserialize
            // then throws. Unlike the other loaders, the stream is read without forcing UTF-8, so
            // the encoding comes from the XML declaration or byte-order mark.
            using (Stream fileStream = myAssembly.GetManifestResourceStream(xmlResourceName))
            {
                //XMLファイルから読み込み、逆シリアル化する
                return (serializer.Deserialize(fileStream) as T);
            }
        }
    }
}
