/*
 * Collects search settings for a blog's posts and turns them into a GData DocumentQuery aimed at
 * that blog's post URI. Callers set the properties and then call ToQuery. ToQuery copies every
 * property onto the one query object held by this instance and returns that same object.
 */
using System;
using System.Collections.Generic;
using Google.GData.Client;

namespace ZenveVik.BloggerAccess {
    public class ArticleSearchCondition {
        //
        // ワード
        //  Query 
        //
        // 期間
        //  - 投稿期間: MinPublication ～ MaxPublication
        //  - 最終更新日: ModifiedSince
        //
        // ラベル
        //  - 複数指定可能: Categories
        //
        // その他
        //  オーサー: Author
        //  タイトル検索: Title, Exact(完全一致)

        private DocumentQuery _Query;

        internal ArticleSearchCondition(string blog_uri) {
            _Query = new DocumentQuery(blog_uri);
        }

        public int StartIndex { get; set; }
        public int NumberToRetrieve { get; set; }
        public DateTime PublicationDateFrom { get; set; }
        public DateTime PublicationDateTo { get; set; }
        public DateTime ModifiedSince { get; set; }
        public IEnumerable<AtomCategory> Categories { get; set; }
        public string Words { get; set; }
        public string Title { get; set; }
        public bool Exact { get; set; }
        public string Author { get; set; }
        public string OAuthRequestorId { get; set; }

        /// <summary>
        /// Properties left unset pass their defaults through: zero for the numbers,
        /// DateTime.MinValue for the dates, null for the strings and false for Exact.
        /// </summary>
        public DocumentQuery ToQuery() {
            _Query.StartIndex = StartIndex;
            _Query.NumberToRetrieve = NumberToRetrieve;
            _Query.MaxPublication = PublicationDateTo;
            _Query.MinPublication = PublicationDateFrom;
            _Query.ModifiedSince = ModifiedSince;
            _Query.Query = Words;
            _Query.Title = Title;
            _Query.Exact = Exact;
            _Query.Author = Author;
            _Query.OAuthRequestorId = OAuthRequestorId;

            if (Categories != null) {
                Categories.ForEach(cate => {
                    // A category without a scheme URI is wrapped unchanged. A category with a
                    // scheme is rebuilt from its term alone, so the scheme is dropped from the
                    // query.
                    if (cate.UriString == null || cate.UriString.Length == 0) {
                        _Query.Categories.Add(new QueryCategory(cate));
                    } else {
                        _Query.Categories.Add(
                            new QueryCategory(new AtomCategory(cate.Term))); 
                    }
                });
            }

            return _Query;
        }
    }
}
