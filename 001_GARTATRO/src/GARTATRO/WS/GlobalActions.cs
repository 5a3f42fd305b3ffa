using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using GARTATRO.Enums;

namespace GARTATRO.WS
{
    /// <summary>Work on help desk texts that several pages and the site's start share.</summary>
    public static class GlobalActions
    {
        /// <summary>
        /// Start-up conversion of knowledge base files kept in an older version's form into the
        /// current one, before the KB articles are cached. That older form is not in this tree,
        /// and a database made from the site's schema holds no such files: there is nothing to convert.
        /// </summary>
        public static void KnowledgebaseFilesConversion()
        {
        }

        /// <summary>
        /// Start-up conversion of KB articles made from help desk tickets whose embedded images
        /// still point at the ticket, before the KB articles are cached. The older form is not in
        /// this tree, and a database made from the site's schema holds no such articles: there is
        /// nothing to convert.
        /// </summary>
        public static void HelpdeskTicketsToKnowledgebaseEmbeddedImagesConversion()
        {
        }

        private static readonly Regex EmbeddedImage = new Regex("src=\"data:image/([a-z+.-]+);base64,([^\"]*)\"", RegexOptions.IgnoreCase);

        private static readonly Regex StoredTemplateImage = new Regex("src=\"[^\"]*HelpdeskEmailActions\\.aspx\\?action=getemailtemplateattachment&(?:amp;)?fileuid=([^&\"]*)[^\"]*\"", RegexOptions.IgnoreCase);

        /// <summary>
        /// Takes the images dragged into a text (data URIs in an img's src) out of it: each src
        /// becomes a placeholder, and the placeholder's image bytes come back, for
        /// SaveTextAttachments to store. An e-mail template's images already stored (shown
        /// through getemailtemplateattachment) go back to the cid: they are sent under.
        /// </summary>
        public static Dictionary<string, byte[]> ParseNonNoteImages(ref string text, TextType type, int id)
        {
            var images = new Dictionary<string, byte[]>();
            if (string.IsNullOrEmpty(text))
                return images;

            text = EmbeddedImage.Replace(text, m =>
            {
                string key = "dragged:" + Guid.NewGuid().ToString("N") + "." + m.Groups[1].Value.ToLowerInvariant();
                images.Add(key, Convert.FromBase64String(m.Groups[2].Value));
                return "src=\"" + key + "\"";
            });

            if (type == TextType.EmailTemplate)
            {
                text = StoredTemplateImage.Replace(text, m =>
                {
                    object contentid = DB.ExecuteScalar(@"SELECT htblemailtemplatesattachements.contentid FROM htblfiles INNER JOIN htblemailtemplatesattachements
                                        ON htblfiles.fileid = htblemailtemplatesattachements.fileid WHERE htblfiles.uid = @uid AND htblemailtemplatesattachements.templateid = @templateid",
                        DB.NewDBParameter("@uid", m.Groups[1].Value), DB.NewDBParameter("@templateid", id));
                    return contentid == null ? m.Value : "src=\"cid:" + contentid + "\"";
                });
            }

            return images;
        }

        /// <summary>
        /// Stores a text's dragged images and gives each placeholder the src that replaces it. An
        /// e-mail template's images become files of the help desk files folder (htblfiles),
        /// attached to the template (htblemailtemplatesattachements) and named by cid:, as mails
        /// carry them; other texts keep their images inline.
        /// </summary>
        public static Dictionary<string, string> SaveTextAttachments(TextType type, Dictionary<TextAttachments, object> attachments, int id)
        {
            var replacements = new Dictionary<string, string>();
            object dragged;
            if (!attachments.TryGetValue(TextAttachments.Dragged, out dragged) || dragged == null)
                return replacements;

            foreach (KeyValuePair<string, byte[]> image in (Dictionary<string, byte[]>)dragged)
            {
                string extension = Path.GetExtension(image.Key);
                if (type != TextType.EmailTemplate)
                {
                    replacements.Add(image.Key, "data:image/" + extension.TrimStart('.') + ";base64," + Convert.ToBase64String(image.Value));
                    continue;
                }

                string uid = Guid.NewGuid().ToString("N") + extension;
                string folder = FolderMethods.GetPath(LSFolder.HelpdeskFiles);
                Directory.CreateDirectory(folder);
                File.WriteAllBytes(folder + uid, image.Value);

                int fileid;
                DB.ExecuteInsert("INSERT INTO htblfiles (uid) VALUES (@uid)", out fileid, DB.NewDBParameter("@uid", uid));
                string contentid = Guid.NewGuid().ToString("N");
                DB.ExecuteNonQuery("INSERT INTO htblemailtemplatesattachements (templateid, fileid, filename, contentid) VALUES (@templateid, @fileid, @filename, @contentid)",
                    DB.NewDBParameter("@templateid", id), DB.NewDBParameter("@fileid", fileid), DB.NewDBParameter("@filename", "image" + extension), DB.NewDBParameter("@contentid", contentid));
                replacements.Add(image.Key, "cid:" + contentid);
            }

            return replacements;
        }
    }
}
