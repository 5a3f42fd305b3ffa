using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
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

        private const string DraggedImage = "cid:[draggedimg]@";

        private static readonly Regex EmbeddedImage = new Regex("src=\"data:image/([a-z+.-]+);base64,([^\"]*)\"", RegexOptions.IgnoreCase);

        private static readonly Regex StoredTemplateImage = new Regex("src=\"[^\"]*HelpdeskEmailActions\\.aspx\\?action=getemailtemplateattachment&(?:amp;)?fileuid=([^&\"]*)[^\"]*\"", RegexOptions.IgnoreCase);

        /// <summary>
        /// Takes the images dragged into a text (data URIs in an img's src) out of it: each src
        /// becomes "cid:[draggedimg]@name", and the name's image bytes come back for
        /// SaveTextAttachments to store. A ticket template keeps its images itself, as the files
        /// "_id_name" of helpdesk/templatefiles (where the template editor shows them from), so its
        /// callers need not store them. Images already stored and shown through their page's URL
        /// go back to the src they are stored under.
        /// </summary>
        public static Dictionary<string, byte[]> ParseNonNoteImages(ref string text, TextType type, int id)
        {
            var images = new Dictionary<string, byte[]>();
            if (string.IsNullOrEmpty(text))
                return images;

            text = EmbeddedImage.Replace(text, m =>
            {
                string name = Guid.NewGuid().ToString("N") + "." + m.Groups[1].Value.ToLowerInvariant();
                images.Add(DraggedImage + name, Convert.FromBase64String(m.Groups[2].Value));
                return "src=\"" + DraggedImage + name + "\"";
            });

            if (type == TextType.Template)
            {
                string folder = FolderMethods.GetPath(LSFolder.HelpdeskTemplateFiles);
                Directory.CreateDirectory(folder);
                foreach (KeyValuePair<string, byte[]> image in images)
                    File.WriteAllBytes(folder + "_" + id + "_" + image.Key.Substring(DraggedImage.Length), image.Value);
                text = text.Replace("src=\"" + General.PathPrefix() + "helpdesk/templatefiles/_" + id + "_", "src=\"" + DraggedImage);
            }
            else if (type == TextType.EmailTemplate)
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
        /// Stores a text's attachments and gives each dragged image's placeholder the src that
        /// replaces it. An e-mail template's images become files of the help desk files folder
        /// (htblfiles), attached to the template (htblemailtemplatesattachements) and named by cid:,
        /// as mails carry them; other texts keep their dragged images inline. A ticket template's
        /// uploaded files and the form's inline attachments ("inlineattachment1"..., named by
        /// "inlineattachmentname1"...) are saved as "id_name" in helpdesk/templatefiles.
        /// </summary>
        public static Dictionary<string, string> SaveTextAttachments(TextType type, Dictionary<TextAttachments, object> attachments, int id)
        {
            var replacements = new Dictionary<string, string>();
            object value;

            if (attachments.TryGetValue(TextAttachments.Dragged, out value) && value != null)
            {
                foreach (KeyValuePair<string, byte[]> image in (Dictionary<string, byte[]>)value)
                {
                    string name = image.Key.Substring(DraggedImage.Length);
                    if (type != TextType.EmailTemplate)
                    {
                        replacements.Add(image.Key, "data:image/" + Path.GetExtension(name).TrimStart('.') + ";base64," + Convert.ToBase64String(image.Value));
                        continue;
                    }

                    string folder = FolderMethods.GetPath(LSFolder.HelpdeskFiles);
                    Directory.CreateDirectory(folder);
                    File.WriteAllBytes(folder + name, image.Value);

                    int fileid;
                    DB.ExecuteInsert("INSERT INTO htblfiles (uid) VALUES (@uid)", out fileid, DB.NewDBParameter("@uid", name));
                    string contentid = Guid.NewGuid().ToString("N");
                    DB.ExecuteNonQuery("INSERT INTO htblemailtemplatesattachements (templateid, fileid, filename, contentid) VALUES (@templateid, @fileid, @filename, @contentid)",
                        DB.NewDBParameter("@templateid", id), DB.NewDBParameter("@fileid", fileid), DB.NewDBParameter("@filename", "image" + Path.GetExtension(name)), DB.NewDBParameter("@contentid", contentid));
                    replacements.Add(image.Key, "cid:" + contentid);
                }
            }

            string templateFolder = FolderMethods.GetPath(LSFolder.HelpdeskTemplateFiles);
            if (attachments.TryGetValue(TextAttachments.FileCollection, out value) && value != null)
            {
                var files = (HttpFileCollection)value;
                for (int i = 0; i < files.Count; i++)
                {
                    if (files[i].FileName == "")
                        continue;
                    Directory.CreateDirectory(templateFolder);
                    files[i].SaveAs(templateFolder + id + "_" + Path.GetFileName(files[i].FileName.Replace('\\', '/')));
                }
            }

            if (attachments.TryGetValue(TextAttachments.Inline, out value) && value != null)
            {
                HttpRequest request = HttpContext.Current.Request;
                for (int i = 1; i <= (int)value; i++)
                {
                    string data = request["inlineattachment" + i] ?? "";
                    int base64 = data.IndexOf("base64,");
                    if (base64 < 0)
                        continue;
                    Directory.CreateDirectory(templateFolder);
                    File.WriteAllBytes(templateFolder + id + "_" + Path.GetFileName(request["inlineattachmentname" + i]), Convert.FromBase64String(data.Substring(base64 + 7)));
                }
            }

            return replacements;
        }
    }
}
