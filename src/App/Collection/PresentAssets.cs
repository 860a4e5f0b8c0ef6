/*
 * Defines a fixed table of presents, each with a code, a display name and a description, in one
 * static array that PresentAssetsUtil searches by code. The table has 148 entries: goods_0001 to
 * goods_0121 in order, then voiceimage_0001 to voiceimage_0027. Only the codes are distinct;
 * several names and many descriptions repeat, so lookups must go by code. Descriptions embed \n to
 * split their text into lines.
 */
namespace LansaNo.App.Collection
{
    /// <summary>
    /// Presents is a public static field that is not readonly, so any code can replace the array or
    /// its entries, and PresentAssetsUtil reads whatever it holds at call time. The lookups do not
    /// rely on the array's order. A new entry needs a code not already used, because a first-match
    /// search would always return the earlier entry of a duplicate code.
    /// </summary>
    public class PresentAssets
    {
        /// <summary>
        /// プレゼント情報
        /// </summary>
        public class PresentData
        {
            /// <summary>
            /// プレゼントコード
            /// </summary>
            public string Code { get; set; }

            /// <summary>
            /// プレゼント名
            /// </summary>
            public string Name { get; set; }

            /// <summary>
            /// プレゼント説明
            /// </summary>
            public string Desc { get; set; }

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="code">プレゼントコード</param>
            /// <param name="name">プレゼント名</param>
            /// <param name="desc">プレゼント説明</param>
            public PresentData(string code, string name, string desc)
            {
                // Stored without checks. Every entry needs a non-null code, because lookups call
                // Equals on the Code of each entry they pass.
                Code = code;
                Name = name;
                // May contain \n line breaks; GetDescription returns it unchanged.
                Desc = desc;
            }
        }

        /// <summary>
        /// プレゼント定義
        /// </summary>
        public static PresentData[] Presents = new PresentData[]
        {
            new PresentData("goods_0001", "激レア！なりきりウォッチ", "腕につければマクシムに\nなりきって妖怪退治へ。"),
            new PresentData("goods_0002", "斧に敗れたマスク1", "斧に真正面からガツンと\nやられた悲劇のマスク。"),
            new PresentData("goods_0003", "斧に敗れたマスク2", "斧に真正面からガツンと\nやられた悲劇のマスク。"),
            new PresentData("goods_0004", "いわゆる鉄球", "日本よ、これが\nマクシムの鉄球だ。"),
            new PresentData("goods_0005", "爆弾処理ロボット", "近距離で爆弾処理する人\n向けのリモコンロボット。"),
            new PresentData("goods_0006", "マクシム愛用タオル", "動画内でよく使ってた\nタオル。あと百年は使える。"),
            new PresentData("goods_0007", "こだわりの再生ボタン", "固めるのに4日かかった\n樹脂粘土で作られたボタン。"),
            new PresentData("goods_0008", "ダイアモンドに潰された鉛", "350万のダイヤを潰そうと\nして逆に潰された鉛。"),
            new PresentData("goods_0009", "100%食べれる化粧品1", "普通に洗剤みたいな味。"),
            new PresentData("goods_0010", "100%食べれる化粧品2", "どことなくはちみつ味。"),
            new PresentData("goods_0011", "声がでかくなるやつ", "叫ぶのがめんどくさい時に\n使える。電池式。"),
            new PresentData("goods_0012", "マクシム愛用手袋", "動画内でいつも使ってる\n薄手の愛用手袋。"),
            new PresentData("goods_0013", "スケスケ南京錠", "中身が丸見えになっている\nいかがわしい南京錠。"),
            new PresentData("goods_0014", "ビタミン補給ミント味", "ビタミン補給電子タバコ。\n身体にいい成分でできてる。"),
            new PresentData("goods_0015", "ビタミン補給チェリー味", "ビタミン補給電子タバコ。\n身体にいい成分でできてる。"),
            new PresentData("goods_0016", "俺の手作りナイフ", "グリップが完全にマクシム\n専用の樹脂粘土ナイフ。"),
            new PresentData("goods_0017", "俺の手作りメリケンサック", "そこそこ強そうな樹脂粘土の\nメリケンサック。"),
            new PresentData("goods_0018", "幻のVRゴーグル", "ゲームキャラのゴーグル。\nお蔵入りした幻のネタ！"),
            new PresentData("goods_0019", "俺のアンダーT 紺", "軍人系ならではの\nミリタリーな着こなし。"),
            new PresentData("goods_0020", "俺のアンダーT 紺", "軍人系ならではの\nミリタリーな着こなし。"),
            new PresentData("goods_0021", "俺のアンダーT 紺", "軍人系ならではの\nミリタリーな着こなし。"),
            new PresentData("goods_0022", "俺のアンダーT 青", "軍人系ならではの\nミリタリーな着こなし。"),
            new PresentData("goods_0023", "俺のアンダーT 青", "軍人系ならではの\nミリタリーな着こなし。"),
            new PresentData("goods_0024", "俺のアンダーT 赤", "軍人系ならではの\nミリタリーな着こなし。"),
            new PresentData("goods_0025", "俺のアンダーT 赤", "軍人系ならではの\nミリタリーな着こなし。"),
            new PresentData("goods_0026", "俺のアンダーT 白", "軍人系ならではの\nミリタリーな着こなし。"),
            new PresentData("goods_0027", "俺のアンダーT 白", "軍人系ならではの\nミリタリーな着こなし。"),
            new PresentData("goods_0028", "俺のアンダーT 白", "軍人系ならではの\nミリタリーな着こなし。"),
            new PresentData("goods_0029", "俺のアンダーT 白", "軍人系ならではの\nミリタリーな着こなし。"),
            new PresentData("goods_0030", "俺のアンダーT 白", "軍人系ならではの\nミリタリーな着こなし。"),
            new PresentData("goods_0031", "俺のアンダーT 赤", "軍人系ならではの\nミリタリーな着こなし。"),
            new PresentData("goods_0032", "俺のアンダーT グレー", "軍人系ならではの\nミリタリーな着こなし。"),
            new PresentData("goods_0033", "俺のアンダーT グレー", "軍人系ならではの\nミリタリーな着こなし。"),
            new PresentData("goods_0034", "俺のアンダーT 青", "軍人系ならではの\nミリタリーな着こなし。"),
            new PresentData("goods_0035", "俺のアンダーT 青", "軍人系ならではの\nミリタリーな着こなし。"),
            new PresentData("goods_0036", "俺のアンダーT 黒", "軍人系ならではの\nミリタリーな着こなし。"),
            new PresentData("goods_0037", "俺のアンダーT 黒", "軍人系ならではの\nミリタリーな着こなし。"),
            new PresentData("goods_0038", "俺のアンダーT 黒", "軍人系ならではの\nミリタリーな着こなし。"),
            new PresentData("goods_0039", "俺のアンダーT 紺", "軍人系ならではの\nミリタリーな着こなし。"),
            new PresentData("goods_0040", "俺のアンダーT 白", "軍人系ならではの\nミリタリーな着こなし。"),
            new PresentData("goods_0041", "マクシム愛用手袋1", "動画内でいつも使ってる\n薄手の愛用手袋。"),
            new PresentData("goods_0042", "マクシム愛用手袋2", "動画内でいつも使ってる\n薄手の愛用手袋。"),
            new PresentData("goods_0043", "マクシム愛用手袋3", "動画内でいつも使ってる\n薄手の愛用手袋。"),
            new PresentData("goods_0044", "マクシム愛用手袋4", "動画内でいつも使ってる\n薄手の愛用手袋。"),
            new PresentData("goods_0045", "マクシム愛用手袋5", "動画内でいつも使ってる\n薄手の愛用手袋。"),
            new PresentData("goods_0046", "マクシム愛用手袋6", "動画内でいつも使ってる\n薄手の愛用手袋。"),
            new PresentData("goods_0047", "マクシム愛用手袋7", "動画内でいつも使ってる\n薄手の愛用手袋。"),
            new PresentData("goods_0048", "マクシムマスク1", "これさえかぶれば\n大体マクシム。"),
            new PresentData("goods_0049", "マクシムマスク2", "これさえかぶれば\n大体マクシム。"),
            new PresentData("goods_0050", "マクシムマスク3", "これさえかぶれば\n大体マクシム。"),
            new PresentData("goods_0051", "マクシムマスク4", "これさえかぶれば\n大体マクシム。"),
            new PresentData("goods_0052", "マクシムマスク5", "これさえかぶれば\n大体マクシム。"),
            new PresentData("goods_0053", "マクシムマスク6", "これさえかぶれば\n大体マクシム。"),
            new PresentData("goods_0054", "マクシムマスク7", "これさえかぶれば\n大体マクシム。"),
            new PresentData("goods_0055", "マクシムマスク8", "これさえかぶれば\n大体マクシム。"),
            new PresentData("goods_0056", "サイン入り生写真1", "当たればこちらの\n生写真をプレゼント。"),
            new PresentData("goods_0057", "サイン入り生写真2", "当たればこちらの\n生写真をプレゼント。"),
            new PresentData("goods_0058", "サイン入り生写真3", "当たればこちらの\n生写真をプレゼント。"),
            new PresentData("goods_0059", "サイン入り生写真4", "当たればこちらの\n生写真をプレゼント。"),
            new PresentData("goods_0060", "サイン入り生写真5", "当たればこちらの\n生写真をプレゼント。"),
            new PresentData("goods_0061", "サイン入り生写真6", "当たればこちらの\n生写真をプレゼント。"),
            new PresentData("goods_0062", "サイン入り生写真7", "当たればこちらの\n生写真をプレゼント。"),
            new PresentData("goods_0063", "サイン入り生写真8", "当たればこちらの\n生写真をプレゼント。"),
            new PresentData("goods_0064", "サイン入り生写真9", "当たればこちらの\n生写真をプレゼント。"),
            new PresentData("goods_0065", "サイン入り生写真10", "当たればこちらの\n生写真をプレゼント。"),
            new PresentData("goods_0066", "サイン入り生写真11", "当たればこちらの\n生写真をプレゼント。"),
            new PresentData("goods_0067", "サイン入り生写真12", "当たればこちらの\n生写真をプレゼント。"),
            new PresentData("goods_0068", "サイン入り生写真13", "当たればこちらの\n生写真をプレゼント。"),
            new PresentData("goods_0069", "サイン入り生写真14", "当たればこちらの\n生写真をプレゼント。"),
            new PresentData("goods_0070", "サイン入り生写真15", "当たればこちらの\n生写真をプレゼント。"),
            new PresentData("goods_0071", "水虫の薬", "もしもの時の為の\nオススメの薬。"),
            new PresentData("goods_0072", "珍しいコーラ", "とても珍しいコーラ。\n開封済み、無炭酸。"),
            new PresentData("goods_0073", "マクシム愛用マウス", "手によく馴染む\n愛用のマウス。"),
            new PresentData("goods_0074", "靴買った時の袋", "頑丈な麻袋。\n靴が中に入ってた。"),
            new PresentData("goods_0075", "斧に敗れたマスク3", "斧に真正面からガツンと\nやられた悲劇のマスク。"),
            new PresentData("goods_0076", "マクシム愛用軍手", "火を使う実験に\nオススメの軍手。"),
            new PresentData("goods_0077", "ビタミン補給シトラス味", "ビタミン補給電子タバコ。\n身体にいい成分でできてる。"),
            new PresentData("goods_0078", "壊れたトーチ", "壊れたトーチ。\nおもしとして使える。"),
            new PresentData("goods_0079", "マクシムのハット", "動画で使ったハット。\nめちゃくちゃでかい。"),
            new PresentData("goods_0080", "ソウタのハット", "ソウタが使ったハット。\nめちゃくちゃでかい。"),
            new PresentData("goods_0081", "マクシム愛用帽", "高級仕様の\n赤いマクシム帽。"),
            new PresentData("goods_0082", "マクシム帽1", "マクシムといえば\nこういう帽子。"),
            new PresentData("goods_0083", "マクシム帽2", "マクシムといえば\nこういう帽子。"),
            new PresentData("goods_0084", "マクシム帽3", "マクシムといえば\nこういう帽子。"),
            new PresentData("goods_0085", "マクシム帽4", "マクシムといえば\nこういう帽子。"),
            new PresentData("goods_0086", "マクシム帽5", "マクシムといえば\nこういう帽子。"),
            new PresentData("goods_0087", "マクシム帽6", "マクシムといえば\nこういう帽子。"),
            new PresentData("goods_0088", "マクシム帽7", "マクシムといえば\nこういう帽子。"),
            new PresentData("goods_0089", "マクシム帽8", "マクシムといえば\nこういう帽子。"),
            new PresentData("goods_0090", "マクシム帽9", "マクシムといえば\nこういう帽子。"),
            new PresentData("goods_0091", "マクシム帽10", "マクシムといえば\nこういう帽子。"),
            new PresentData("goods_0092", "マクシム帽11", "マクシムといえば\nこういう帽子。"),
            new PresentData("goods_0093", "マクシム帽12", "マクシムといえば\nこういう帽子。"),
            new PresentData("goods_0094", "俺のロングT グレー1", "軍人系ならではの\nミリタリーな着こなし。"),
            new PresentData("goods_0095", "俺のロングT グレー2", "軍人系ならではの\nミリタリーな着こなし。"),
            new PresentData("goods_0096", "俺のロングT 白1", "軍人系ならではの\nミリタリーな着こなし。"),
            new PresentData("goods_0097", "俺のロングT 白2", "軍人系ならではの\nミリタリーな着こなし。"),
            new PresentData("goods_0098", "俺のロングT 白3", "軍人系ならではの\nミリタリーな着こなし。"),
            new PresentData("goods_0099", "俺のロングT 白4", "軍人系ならではの\nミリタリーな着こなし。"),
            new PresentData("goods_0100", "俺のロングT 白5", "軍人系ならではの\nミリタリーな着こなし。"),
            new PresentData("goods_0101", "俺のパーカー", "軍人系ならではの\nミリタリーな着こなし。"),
            new PresentData("goods_0102", "俺のアンダーT 白7", "軍人系ならではの\nミリタリーな着こなし。"),
            new PresentData("goods_0103", "俺のアンダーT 白8", "軍人系ならではの\nミリタリーな着こなし。"),
            new PresentData("goods_0104", "俺のアンダーT グレー3", "軍人系ならではの\nミリタリーな着こなし。"),
            new PresentData("goods_0105", "俺のアンダーT グレー4", "軍人系ならではの\nミリタリーな着こなし。"),
            new PresentData("goods_0106", "俺のアンダーT グレー5", "軍人系ならではの\nミリタリーな着こなし。"),
            new PresentData("goods_0107", "俺のアンダーT 青5", "軍人系ならではの\nミリタリーな着こなし。"),
            new PresentData("goods_0108", "俺のアンダーT 黒4", "軍人系ならではの\nミリタリーな着こなし。"),
            new PresentData("goods_0109", "俺のアンダーT 紺5", "軍人系ならではの\nミリタリーな着こなし。"),
            new PresentData("goods_0110", "俺のアンダーT 紺6", "軍人系ならではの\nミリタリーな着こなし。"),
            new PresentData("goods_0111", "俺のアンダーT 白9", "軍人系ならではの\nミリタリーな着こなし。"),
            new PresentData("goods_0112", "俺のアンダーT 赤4", "軍人系ならではの\nミリタリーな着こなし。"),
            new PresentData("goods_0113", "俺のアンダーT 赤5", "軍人系ならではの\nミリタリーな着こなし。"),
            new PresentData("goods_0114", "俺のアンダーT 青6", "軍人系ならではの\nミリタリーな着こなし。"),
            new PresentData("goods_0115", "マクシムパンツ 1", "軍人系ならではの\n実用的パンツ。"),
            new PresentData("goods_0116", "マクシムパンツ 2", "軍人系ならではの\n実用的パンツ。"),
            new PresentData("goods_0117", "マクシムパンツ 3", "軍人系ならではの\n実用的パンツ。"),
            new PresentData("goods_0118", "マクシムパンツ 4", "軍人系ならではの\n実用的パンツ。"),
            new PresentData("goods_0119", "マクシムパンツ 5", "軍人系ならではの\n実用的パンツ。"),
            new PresentData("goods_0120", "マクシムパンツ 6", "軍人系ならではの\n実用的パンツ。"),
            new PresentData("goods_0121", "マクシムパンツ 7", "軍人系ならではの\n実用的パンツ。"),
            new PresentData("voiceimage_0001", "ブランドショップの店員…", "大体婚期逃す。"),
            new PresentData("voiceimage_0002", "ガソスタの女店員…", "大体ヤンキー。"),
            new PresentData("voiceimage_0003", "巨乳のやつ…", "大体猫背。"),
            new PresentData("voiceimage_0004", "日曜高速道路の父さん…", "大体不倫。"),
            new PresentData("voiceimage_0005", "お笑いハマってる女…", "大体ブス。"),
            new PresentData("voiceimage_0006", "都心部で大声のやつ…", "大体田舎者。"),
            new PresentData("voiceimage_0007", "20過ぎてう○こ…", "漏らしたってやつ結構いる。"),
            new PresentData("voiceimage_0008", "コンビニ前で栄養ドリンク…", "飲んでる女大体ヤれる。"),
            new PresentData("voiceimage_0009", "会社の社長…", "全員不倫してる。"),
            new PresentData("voiceimage_0010", "身長150cm以下の女…", "大体エロい。"),
            new PresentData("voiceimage_0011", "子供向けの体操のお兄さん…", "風俗嬢と同じ目をしている。"),
            new PresentData("voiceimage_0012", "可愛い歯科女子医…", "マスク取ったら大体ブス。"),
            new PresentData("voiceimage_0013", "ワンポイントのタトゥー…", "大体元風俗嬢。"),
            new PresentData("voiceimage_0014", "コンビニおでん…", "ウィンナー頼むやつ\n大体欲求不満。"),
            new PresentData("voiceimage_0015", "帰国子女の言う事…", "大体つまんない。"),
            new PresentData("voiceimage_0016", "外国人と付き合ってる女…", "大体エロい。"),
            new PresentData("voiceimage_0017", "髪パサパサで…", "メイクの下手な女\n大体風俗嬢。"),
            new PresentData("voiceimage_0018", "田舎のキャバ嬢…", "大体ヤンキー。"),
            new PresentData("voiceimage_0019", "ブスは…", "3日で慣れない。\n5年はかかる。"),
            new PresentData("voiceimage_0020", "アイドル大体…(1)", "整形してる。"),
            new PresentData("voiceimage_0021", "アイドル大体…(2)", "彼氏いる。"),
            new PresentData("voiceimage_0022", "ユーチューバー…", "登録人数10万以上のやつ\n大体彼女いる。"),
            new PresentData("voiceimage_0023", "愛はいらないから…", "お金が欲しい。"),
            new PresentData("voiceimage_0024", "旦那が医者ってやつの嫁…", "大体不倫してる。"),
            new PresentData("voiceimage_0025", "声の大きい女…", "大体××××。"),
            new PresentData("voiceimage_0026", "青信号、あれ…", "緑なんだよっていうやつ\n大体童貞。"),
            new PresentData("voiceimage_0027", "ユーチューバーで…", "視聴者とヤッたこと\nないやつ0人。"),
        };
    }
}
