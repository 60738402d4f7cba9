/*
 * Checks catalogue parsing, SimpleJSON reading and writing, and the signing of S3 request URLs.
 * The static Rules class, shared with the RulesHall tests, reaches the stub S3 server whose
 * address comes from S3_ENDPOINT and maps bucket keys to the local stub files. It also finds items
 * across all hotspots and compares GameObject yaws. The parser tests start a TestApp, wait for a
 * state, and then read the JSONParser singleton.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using SimpleJSON;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>What the Rules* tests share: the S3 server and the catalogue's items.</summary>
    static class Rules
    {
        /// <summary>
        /// One client is shared by every test; calls block on .Result, so the HTTP steps run in
        /// sequence.
        /// </summary>
        public static readonly HttpClient Http = new HttpClient();
        /// <summary>
        /// The variable is read on every access, so a test that changes it sees the change at once.
        /// </summary>
        public static string S3 { get { return Environment.GetEnvironmentVariable("S3_ENDPOINT"); } }

        /// <summary>
        /// Gives the local copy of a bucket object, used both as expected content and to restore
        /// the server after a test changes it.
        /// </summary>
        public static string Bucket(string key) { return Path.Combine(TestApp.Repo, "stubs/s3/bucket", key); }

        public static void Put(string key, byte[] body)
        {
            // Objects live under the vrapp bucket; a failed upload throws, so a restore in finally
            // cannot fail silently.
            Http.PutAsync(S3 + "/vrapp/" + key, new ByteArrayContent(body)).Result.EnsureSuccessStatusCode();
        }

        public static JSONParser.item Item(string id)
        {
            // First throws when no item in any hotspot has the id.
            return JSONParser.instance.myDB.hotspots.SelectMany(h => h.items).First(i => i.id == id);
        }

        public static void Yaws(float[] expected, IEnumerable<GameObject> objects)
        {
            // DeltaAngle from 0 maps a stored euler y in 0..360 to -180..180, so 297.5 reads as
            // -62.5 and matches the negative expected yaws.
            float[] got = objects.Select(g => Mathf.DeltaAngle(0, g.transform.localEulerAngles.y)).ToArray();
            Assert.Equal(expected.Length, got.Length);
            for (int i = 0; i < got.Length; i++) Assert.Equal(expected[i], got[i], 2);
        }
    }

    public class RulesParser
    {
        [Fact]
        public void ParserBuildsPathsAndFoldersDropsDuplicateTagsAndSkipsMalformedGallery()
        {
            var app = new TestApp(1);
            app.Ready("scelta");
            JSONParser.db_data db = JSONParser.instance.myDB;
            // Local folders are built under contents as hotspot id, then item id, then subfolder.
            string contents = Application.persistentDataPath + "/WR/Contents/";
            Assert.Equal("https://cdn.example", db.resourceBasePath);
            Assert.Equal("content/", db.resourceBaseFolder);
            Assert.Equal("content/home/bgd.jpg", db.homeBgPath);

            // Content: remote paths behind the base folder, a local folder mirroring remotePath's folder
            JSONParser.item cima = Rules.Item("VID-CIMA");
            Assert.Equal("content/videos/cima_hd.mp4", cima.remote_content_path);
            Assert.Equal("content/videos/cima_4k.mp4", cima.remote_content_4k_path);
            Assert.Equal("content/videos/cima_stream.mp4", cima.remote_contentstr_path);
            // The local folder repeats the remote path's videos folder beneath the hotspot and
            // item ids.
            Assert.Equal(contents + "HS-RESOURCES/VID-CIMA/videos", cima.local_folder);
            Assert.True(Directory.Exists(cima.local_folder));
            Assert.Equal(cima.local_folder + "/cima_hd.mp4", cima.local_content_path);
            Assert.Equal(cima.local_folder + "/cima_4k.mp4", cima.local_content_4k_path);
            Assert.Equal(cima.local_folder + "/cima_cover.jpg", cima.local_cover_path);
            Assert.Equal(cima.local_folder + "/dolomiti_cat.png", cima.local_image_category_path);

            // A gallery item only gets a Cover folder and its cover, no content fields
            JSONParser.item gallery = db.hotspots[0].items[0];
            Assert.Equal("GALLERY-DOLOMITI", gallery.id);
            Assert.Equal(contents + "HS-FEATURED/GALLERY-DOLOMITI/Cover", gallery.local_folder);
            Assert.True(Directory.Exists(gallery.local_folder));
            Assert.Equal("content/covers/gallery_dolomiti.jpg", gallery.remote_cover_path);
            Assert.Equal(gallery.local_folder + "/gallery_dolomiti.jpg", gallery.local_cover_path);
            // A gallery's content fields stay empty strings and its size stays 0.
            Assert.Equal("", gallery.remote_content_path);
            Assert.Equal("", gallery.local_content_path);
            Assert.Equal(0, gallery.info_mb);

            JSONParser.item beach = Rules.Item("PHO-SPIAGGIA");
            // tags and item_galleries are read as string arrays in catalogue order.
            Assert.Equal(new[] { "mare", "spiaggia" }, beach.tags);
            Assert.Equal(new[] { "GALLERY-SARDEGNA", "GALLERY-SICILIA" }, beach.item_galleries);

            // Seven entries, the last a plain string: logged and skipped, the six others kept
            Assert.Equal(new[] { "GALLERY-DOLOMITI", "GALLERY-VENEZIA", "GALLERY-ROMA", "GALLERY-SARDEGNA", "GALLERY-TOSCANA", "GALLERY-SICILIA" },
                db.gallerys.Select(g => g.id));
            Assert.Equal("content/galleries/sicilia_bg.jpg", db.gallerys[5].backgroundPath);
            // The log line quotes the skipped entry, so only its start is matched.
            Assert.True(app.Logged("Problemi a creare 1 gallery: \"broken gallery entry"));
        }

        [Fact]
        public void ParserRefusesABodyContainingHtml()
        {
            // The release catalogue, valid but for the word "html" in its share text, under a key of its own
            string body = File.ReadAllText(Rules.Bucket("db/release/db.json"))
                .Replace("with VRApp! (release)", "see https://vrapp.example/index.html");
            Rules.Put("db/rules/html.json", Encoding.UTF8.GetBytes(body));
            var app = new TestApp(1);
            // The altered key is requested; although the server answered, as the log shows, the
            // app ends in noNetwork with nothing saved and dbReady false.
            JSONParser.instance.URL_DB_USED = "db/rules/html.json";
            app.Ready("noNetwork");
            Assert.True(app.Logged("Il server risponde"));
            Assert.False(File.Exists(Path.Combine(app.Data, "SAVEDDATA/db.txt")));
            Assert.False(JSONParser.instance.dbReady);
        }

        [Fact]
        public void SimpleJsonMissingKeysEscapesAndRoundTrip()
        {
            JSONNode n = JSON.Parse("{\"a\":{\"b\":[1,\"x\"]},\"s\":\"q\\\"b\\\\s\\/n\\n\\t\\u00e8\\u0001\",\"z\":null}");
            // Missing keys and indexes read as "" at any depth; casts give null, 0, false, an empty array
            Assert.Equal("", n["nope"]["deeper"][3].Value);
            Assert.Equal("", n["a"]["b"][5].Value);
            // A missing key and a JSON null both cast to a null string.
            Assert.Null((string)n["nope"]);
            Assert.Null((string)n["z"]);
            Assert.Equal(0, (int)n["a"]["missing"]);
            Assert.False((bool)n["nope"]["x"]);
            Assert.Equal(0, n["nope"].AsArray.Count);
            Assert.Equal("x", (string)n["a"]["b"][1]);

            // Escapes decoded, and written back escaped ("\/" needs none)
            Assert.Equal("q\"b\\s/n\n\t\u00e8\u0001", n["s"].Value);
            Assert.Equal("\"q\\\"b\\\\s/n\\n\\t\u00e8\\u0001\"", n["s"].ToString());

            // The catalogue survives ToString and Parse, as JSONParser re-parses each hotspot and item
            JSONNode root = JSON.Parse(File.ReadAllText(Rules.Bucket("db/release/db.json")));
            string text = root.ToString();
            JSONNode again = JSON.Parse(text);
            // Serialising the re-parsed text gives the same string, so ToString is stable after
            // one round.
            Assert.Equal(text, again.ToString());
            Assert.Equal(1718000001, (int)again["updated"]);
            // As JSONParser does, one resource is re-parsed from its ToString, and its fields are
            // read from that copy.
            JSONNode beach = JSON.Parse(again["hotspots"][5]["resources"][4].ToString());
            Assert.Equal("Cala Luna", (string)beach["title"]);
            Assert.Equal(3, beach["tags"].AsArray.Count);
            Assert.False((bool)beach["info"]["4k"]);
            Assert.Equal(2, (int)beach["info"]["mb"]);
            // A negative float survives the round trip.
            Assert.Equal(-50f, (float)JSON.Parse(again["hotspots"][2].ToString())["position"]["coordinates"]["horizontal-angle"]);
        }

        [Fact]
        public void S3SignatureAcceptedAndRefusedWithAnotherSecretOrExpired()
        {
            // The app is created only so that the AmazonS3Url singleton exists.
            new TestApp(1);
            string key = "db/release/db.json";
            // prepareRequest returns a signed URL for the key, and the stub server checks its
            // signature and expiry.
            HttpResponseMessage ok = Rules.Http.GetAsync(AmazonS3Url.instance.prepareRequest(key)).Result;
            Assert.Equal(200, (int)ok.StatusCode);
            Assert.Equal(File.ReadAllBytes(Rules.Bucket(key)), ok.Content.ReadAsByteArrayAsync().Result);

            // A negative expiry makes the URL already expired, so the server answers 403.
            AmazonS3Url.instance.expireSeconds = -60;
            HttpResponseMessage expired = Rules.Http.GetAsync(AmazonS3Url.instance.prepareRequest(key)).Result;
            Assert.Equal(403, (int)expired.StatusCode);

            AmazonS3Url.instance.expireSeconds = 3600;
            // A different secret yields a signature that the server rejects with
            // SignatureDoesNotMatch.
            AmazonS3Url.instance.secretKey = "not-the-secret";
            HttpResponseMessage bad = Rules.Http.GetAsync(AmazonS3Url.instance.prepareRequest(key)).Result;
            Assert.Equal(403, (int)bad.StatusCode);
            Assert.Contains("SignatureDoesNotMatch", bad.Content.ReadAsStringAsync().Result);
        }
    }
}
