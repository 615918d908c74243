#!/usr/bin/env python3
# udslib_memory.py - builds udslib_memory.bin, the external NAND flash of the device stand-in
# (stubs/udslib/udslib.c serves 35/36/37 uploads from it), out of the record list
# udslib_memory.txt, laid out by the geometry of flash_partition_model.json. Run by
# 004_udscomm/udscomm.csproj:
#     python3 udslib_memory.py <record list> <flash_partition_model.json> <out.bin>
# Each record becomes FE FE, length (u16), time (u32, seconds since 2000-01-01), type (u16) and
# its body, packed back to back over the sections of the storage area from its first block on.
# Every page is its sections' main bytes followed by its spare bytes; the spare entry of each
# written section holds the time of the first record starting in it and the reboot id 1.
# Prints the first and last line section ids written: the sort range of DID 1301.
import json
import re
import sys
from datetime import datetime, timedelta

EPOCH = datetime(2000, 1, 1)


def body_bytes(text):
    out = bytearray()
    for tok in re.findall(r'"[^"]*"|[^\s"]+', text):
        out += tok[1:-1].encode() if tok.startswith('"') else bytes.fromhex(tok)
    return out


def records(path):
    recs = []
    for line in open(path):
        line = line.split('#', 1)[0].strip()
        if not line:
            continue
        day, time, count, step, type_id, body = (line.split(None, 5) + [''])[:6]
        start = datetime.strptime(day + ' ' + time, '%Y-%m-%d %H:%M:%S')
        for i in range(int(count)):
            t = start + timedelta(seconds=i * int(step))
            recs.append((t, int(type_id, 16), body_bytes(body)))
    return sorted(recs, key=lambda r: r[0])


def main(list_path, model_path, out_path):
    m = json.load(open(model_path))
    sec, spp, ppb = m['bytes_per_section'], m['sections_per_page'], m['pages_per_block']
    spare, oob = m['bytes_per_page_spare'], m['oob_free_type']
    stride = spp * sec + spare
    image = bytearray(b'\xff' * (m['blocks_per_chip'] * ppb * stride))

    stream, starts = bytearray(), []
    for t, type_id, body in records(list_path):
        dt32 = int((t - EPOCH).total_seconds())
        starts.append((len(stream), dt32))
        stream += b'\xfe\xfe' + len(body).to_bytes(2, 'big') + dt32.to_bytes(4, 'big') + type_id.to_bytes(2, 'big') + body

    first = m['storage_blocks_start_id'] * ppb * spp
    n = (len(stream) + sec - 1) // sec
    if first + n > m['blocks_per_chip'] * ppb * spp:
        sys.exit('udslib_memory.py: the records do not fit in the storage area')
    dt32 = 0
    for k in range(n):
        page, sid = divmod(first + k, spp)
        data = stream[k * sec:(k + 1) * sec]
        image[page * stride + sid * sec:page * stride + sid * sec + len(data)] = data
        dt32 = next((d for o, d in starts if k * sec <= o < (k + 1) * sec), dt32)
        o = page * stride + spp * sec
        e = oob[sid]
        image[o + e['dt_offset']:o + e['dt_offset'] + e['dt_length']] = dt32.to_bytes(e['dt_length'], 'big')
        image[o + e['check_offset']:o + e['check_offset'] + e['check_length']] = (1).to_bytes(e['check_length'], 'big')
    open(out_path, 'wb').write(image)
    print('udslib_memory.py: %d records, line section ids %d..%d' % (len(starts), first, first + n - 1))


if __name__ == '__main__':
    main(*sys.argv[1:4])
