/*
 * Probes a video file with FFProbe and prints its metadata text to the console or writes it to a
 * new output file. Main checks the arguments, then GetStreamsInfo sorts the probed streams into
 * video and audio, records the first index of each kind on the MediaAttributes object, and fills
 * the static counters. GetStreamsInfo runs before GetMetadataForDB is called. Any exception's
 * message goes to the same place the metadata would have gone.
 */
using NReco.VideoInfo;
using System;
using System.Collections.Generic;
using System.IO;
using com.mivenia.video;
using com.mivenia.framework.common.logging;

namespace MetaDataExtractor
{
    class Program
    {
        
        /// <summary>
        /// Shared static state, set only by GetStreamsInfo on each run.
        /// </summary>
        static int VideoStreamCount = 0;
        static int AudioStreamCount = 0;
        static double DurationInMicroSeconds = 0;
        static int Frames = 0;
        /// <summary>
        /// Microseconds per second; durations are stored in microseconds and divided back by this
        /// value.
        /// </summary>
        static int VideoTimeBase = 1000000;
        static float FrameRate = 0;


        static void ShowHelp()
        {
            ShowHelp(string.Empty);
        }

        static void ShowHelp(string message)
        {
            Console.WriteLine("syroRix (C) mivenia GbR - 32Bit");
            Console.WriteLine("  usage: syroRix.exe VideoFileName [Outputfilename]");
            if (!string.IsNullOrEmpty(message))
            {
                Console.WriteLine(message);
            }
        }

        /// <summary>
        /// The parameters hide the static fields of the same names. Example: a 10 s duration is
        /// 10,000,000 µs, divided by 1,000,000 gives 10, and a 29.97 frame rate floors to 29,
        /// giving 290 frames.
        /// </summary>
        static int CalculateFrames(List<MediaInfo.StreamInfo> videoStreams, int VideoStreamCount, double DurationInMicroSeconds)
        {
            // Returns 0 when there is no video stream or when the rate or duration is not
            // positive.
            if (VideoStreamCount > 0 && videoStreams[0].FrameRate>0 && DurationInMicroSeconds>0)
            {
                return  (int)(DurationInMicroSeconds / VideoTimeBase * Math.Floor(videoStreams[0].FrameRate));
            }

            return 0;
        }

        static void GetStreamsInfo(MediaInfo videoInfo ,MediaAttributes mediaInfo)
        {
            List<MediaInfo.StreamInfo> videoStreams = new List<MediaInfo.StreamInfo>();
            List<MediaInfo.StreamInfo> audioStreams = new List<MediaInfo.StreamInfo>();


            // Codec types other than video and audio, such as subtitles, match no case and are
            // skipped.
            foreach (MediaInfo.StreamInfo stream in videoInfo.Streams)
            {
                switch (stream.CodecType)
                {
                    case "video":
                        // The index is set only while it is still -1, so the first stream of that
                        // kind in probe order wins.
                        if (mediaInfo.FirstVideoIndex == -1)
                        {
                            mediaInfo.FirstVideoIndex = Convert.ToInt32(stream.Index);
                        }
                        videoStreams.Add(stream);
                        break;
                    case "audio":
                        if (mediaInfo.FirstAudioIndex == -1)
                        {
                            mediaInfo.FirstAudioIndex = Convert.ToInt32(stream.Index);
                        }
                        audioStreams.Add(stream);
                        break;
                }
            }

            VideoStreamCount = videoStreams.Count;
            AudioStreamCount = audioStreams.Count;
            DurationInMicroSeconds = (videoInfo.Duration.TotalSeconds * VideoTimeBase);
            Frames = CalculateFrames(videoStreams, VideoStreamCount, DurationInMicroSeconds);
            // FrameRate keeps its previous value when the file has no video stream.
            if (videoStreams.Count>0)
            {
                FrameRate = videoStreams[0].FrameRate;
            }

        }

        static void Main(string[] args)
        {
            // Logging is silenced for the whole run, so the console shows only help text, metadata
            // or an error message.
            using (NoLogContext.Silence())
            {
                if (args.Length == 1 || args.Length == 2)
                {
                    if (!File.Exists(args[0]))
                    {
                        ShowHelp("File " + args[0] + " does not exist");
                    }
                    else
                    {
                        // An output file that already exists is never overwritten; help is shown
                        // instead.
                        if (args.Length == 2 && File.Exists(args[1]))
                        {
                            ShowHelp("Output File " + args[1] + " already exists");
                        }
                        else
                        {
                            try
                            {
                                FFProbe ffProbe = new FFProbe();
                                MediaInfo videoInfo = ffProbe.GetMediaInfo(args[0]);

                                MediaAttributes mediaInfo = new MediaAttributes(args[0]);
                                GetStreamsInfo(videoInfo, mediaInfo);

                                if (args.Length == 2)
                                {
                                    File.WriteAllText(args[1], mediaInfo.GetMetadataForDB());
                                }
                                else
                                {
                                    Console.Write(mediaInfo.GetMetadataForDB());
                                }
                            }
                            catch (Exception ex)
                            {
                                // With an output path, the file receives the error text instead of
                                // metadata.
                                if (args.Length == 2)
                                {
                                    File.WriteAllText(args[1], ex.Message);
                                }
                                else
                                {
                                    Console.Write(ex.Message);
                                }
                            }
                        }
                    }
                }
                else
                {
                    ShowHelp();
                }
            }
        }
    }
}
