#!/usr/bin/env python3
"""Writes the game's XACT files in the formats MonoGame's XACT readers read, since nothing here
builds them from an XACT project:

  RobotLegionSound.xgs  the engine settings: categories Default and Music
  Global.xwb            a wave bank named Global holding one short silent 16-bit mono wave
  Global.xsb            a sound bank with one cue per SoundDefs name (None aside), each playing
                        the silent wave; the music cues are in the Music category

Usage: make_xact.py SoundDefs.cs OUTPUT_FOLDER
"""
import os
import re
import struct
import sys

CATEGORIES = ["Default", "Music"]
MUSIC = {"music_menu", "music_action", "music_wind"}
BANK_NAME = b"Global"
RATE = 22050
ZERO_DB = 0xB4  # XACT's volume byte for 0 dB


def cue_names(sound_defs_path):
    source = open(sound_defs_path, encoding="utf-8").read()
    body = source[source.index("{", source.index("enum SoundDefs")) + 1:]
    body = re.sub(r"//[^\n]*|/\*.*?\*/", "", body[:body.index("}")], flags=re.S)
    names = [name.strip() for name in body.split(",") if name.strip()]
    return [name for name in names if name != "None"]


def settings():
    header_size = 77
    names = b"".join(name.encode("ascii") + b"\0" for name in CATEGORIES)
    categories_offset = header_size
    names_offset = categories_offset + 10 * len(CATEGORIES)
    end = names_offset + len(names)
    header = b"XGSF" + struct.pack("<HHHIIB", 0, 42, 0, 0, 0, 3)
    header += struct.pack("<HHHHHHH", len(CATEGORIES), 0, 0x16, 0x16, 0, 0, 0)
    header += struct.pack("<11I", categories_offset, end, 0, 0, 0, 0, names_offset, end, end, end, end)
    assert len(header) == header_size
    category = struct.pack("<BHHBHBB", 0xFF, 0, 0, 0, 0, ZERO_DB, 0x02)  # no instance limit, public
    return header + category * len(CATEGORIES) + names


def wave_bank():
    samples = b"\0\0" * (RATE // 10)
    header_size = 52
    data_size = 4 + 4 + 64 + 4 + 4 + 4
    data_offset = header_size
    entries_offset = data_offset + data_size
    waves_offset = entries_offset + 24
    # PCM, 1 channel, RATE Hz, block alignment 2, 16 bits per sample
    wave_format = 0 | (1 << 2) | (RATE << 5) | (2 << 23) | (1 << 31)
    header = b"WBND" + struct.pack("<ii", 46, 44)
    segments = [(data_offset, data_size), (entries_offset, 24), (0, 0), (0, 0), (waves_offset, len(samples))]
    header += b"".join(struct.pack("<ii", offset, length) for offset, length in segments)
    data = struct.pack("<ii", 0, 1) + BANK_NAME.ljust(64, b"\0") + struct.pack("<iii", 24, 64, 4)
    entry = struct.pack("<iIiiii", 0, wave_format & 0xFFFFFFFF, 0, len(samples), 0, 0)
    return header + data + entry + samples


def sound_bank(names):
    header_size = 74
    bank_names_offset = header_size
    cue_names_data = b"".join(name.encode("ascii") + b"\0" for name in names)
    cue_names_offset = bank_names_offset + 64
    cues_offset = cue_names_offset + len(cue_names_data)
    sounds_offset = cues_offset + 5 * len(names)
    header = b"SDBK" + struct.pack("<HHHIIB", 0, 43, 0, 0, 0, 1)
    header += struct.pack("<HHHHBHHH", len(names), 0, 0, len(names), 1, len(CATEGORIES), len(cue_names_data), 0)
    header += struct.pack("<10I", cues_offset, 0, cue_names_offset, 0, 0, 0, bank_names_offset, 0, 0, sounds_offset)
    assert len(header) == header_size
    cues = b""
    for name in names:
        category = CATEGORIES.index("Music" if name in MUSIC else "Default")
        cues += struct.pack("<BI", 0, sounds_offset + 12 * category)
    # one simple sound per category: track 0 of wave bank 0, at 0 dB
    sounds = b"".join(struct.pack("<BHBhBHHB", 0, index, ZERO_DB, 0, 0, 0, 0, 0) for index in range(len(CATEGORIES)))
    return header + BANK_NAME.ljust(64, b"\0") + cue_names_data + cues + sounds


if __name__ == "__main__":
    folder = sys.argv[2]
    os.makedirs(folder, exist_ok=True)
    for name, data in (("RobotLegionSound.xgs", settings()), ("Global.xwb", wave_bank()),
                       ("Global.xsb", sound_bank(cue_names(sys.argv[1])))):
        with open(os.path.join(folder, name), "wb") as output:
            output.write(data)
