// Stand-in for Azure Service Bus: a loopback AMQP 1.0 endpoint (on rhea) that the Azure.Messaging.ServiceBus
// client reaches with a development-emulator connection string
// (Endpoint=sb://127.0.0.1:5673;SharedAccessKeyName=any;SharedAccessKey=any;UseDevelopmentEmulator=true).
// It accepts the client's SASL mechanism (MSSBCBS), answers the CBS put-token requests on $cbs with 202, accepts
// links to any queue or topic, and appends every message it receives to <data>/<queue-or-topic>.jsonl (body and properties;
// batched sends are unpacked into their messages).
// Start: npm install && node server.js [--port 5673] [--data DIR]
'use strict';
const fs = require('fs');
const path = require('path');
const rhea = require('rhea');

const arg = (name, fallback) => {
    const i = process.argv.indexOf('--' + name);
    return i > 0 && process.argv[i + 1] ? process.argv[i + 1] : fallback;
};
const port = Number(arg('port', 5673));
const dataFolder = arg('data', path.join(__dirname, 'standin-data'));
fs.mkdirSync(dataFolder, { recursive: true });

const BATCH_FORMAT = 0x80013700; // Microsoft's batched message format: each data section is one encoded message

const container = rhea.create_container({ id: 'servicebus-standin' });
// MSSBCBS: the client authenticates later with a CBS token, so the SASL step itself always succeeds.
container.sasl_server_mechanisms.MSSBCBS = () => ({ start() { this.outcome = true; this.username = 'cbs'; } });

// "sb://127.0.0.1:5673/queue1", "/queue1" or "queue1" all name the entity "queue1".
function entityName(address) {
    const name = String(address || '').replace(/^[a-z]+:\/\/[^/]*/i, '').replace(/^\/+/, '');
    return name || 'unnamed';
}

function record(address, msg) {
    const body = msg.body && msg.body.typecode === 0x75 ? msg.body.content : msg.body;
    const entry = {
        address,
        receivedAt: new Date().toISOString(),
        body: Buffer.isBuffer(body) ? body.toString('utf8') : body,
        properties: {
            message_id: msg.message_id, correlation_id: msg.correlation_id, content_type: msg.content_type,
            subject: msg.subject, to: msg.to, reply_to: msg.reply_to, group_id: msg.group_id,
            absolute_expiry_time: msg.absolute_expiry_time, creation_time: msg.creation_time,
        },
        application_properties: msg.application_properties || {},
        message_annotations: msg.message_annotations || {},
    };
    const file = path.join(dataFolder, address.replace(/[^A-Za-z0-9._-]/g, '_') + '.jsonl');
    fs.appendFileSync(file, JSON.stringify(entry) + '\n');
}

// Links the client opens: a sender to an entity or to $cbs, and a receiver from $cbs for the replies.
container.on('receiver_open', (context) => {
    context.receiver.set_target(context.receiver.remote.attach.target);
    context.receiver.set_source(context.receiver.remote.attach.source);
    // The client refuses to send unless the link names a maximum message size (256 KB, as the Standard tier).
    context.receiver.local.attach.max_message_size = 256 * 1024;
});
container.on('sender_open', (context) => {
    context.sender.set_source(context.sender.remote.attach.source);
    context.sender.set_target(context.sender.remote.attach.target);
});

container.on('message', (context) => {
    const address = entityName(context.receiver.remote.attach.target && context.receiver.remote.attach.target.address);
    if (address === '$cbs') {
        // CBS put-token: answer on this connection's $cbs reply link, correlated by the request's message id.
        const request = context.message;
        const reply = context.connection.find_sender((s) => s.source && entityName(s.source.address) === '$cbs');
        if (reply) {
            reply.send({
                to: request.reply_to,
                correlation_id: request.message_id,
                application_properties: { 'status-code': rhea.types.wrap_int(202), 'status-description': 'Accepted' },
            });
        }
        return;
    }
    if (context.format === BATCH_FORMAT) {
        const outer = rhea.message.decode(context.message);
        const parts = outer.body && outer.body.multiple ? outer.body.content : [outer.body && outer.body.content];
        parts.filter(Boolean).forEach((part) => record(address, rhea.message.decode(part)));
    } else {
        record(address, context.message);
    }
});

container.on('error', (context) => console.error('servicebus-standin:', context.error));
container.on('disconnected', () => {}); // a client closing its connection is normal here

container.listen({ host: '127.0.0.1', port });
console.log(`servicebus-standin: AMQP on 127.0.0.1:${port}, recording to ${dataFolder}`);
